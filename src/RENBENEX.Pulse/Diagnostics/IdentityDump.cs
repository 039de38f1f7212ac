/*
 * Builds a plain-text report of the running process, the environment user, the current Windows
 * identity, its role checks, its Builtin Administrators membership, token elevation and integrity
 * level, and its groups and claims. Each section, and each group entry, has its own try/catch, so
 * a failure writes a "(failed)" line and the report carries on. DumpToConsole first attaches to or
 * allocates a console so a windowed app can still print, then writes the report and an end marker.
 * Token details come from GetTokenInformation calls into unmanaged buffers that are freed in
 * finally blocks.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

public static class IdentityDump
{
    /// <summary>
    /// Passing this value to AttachConsole attaches to the parent process's console.
    /// </summary>
    private const uint ATTACH_PARENT_PROCESS = 0xFFFFFFFF;
    /// <summary>
    /// Mirrors the native TOKEN_ELEVATION layout: a single int, where nonzero means elevated.
    /// </summary>
    private struct TOKEN_ELEVATION
    {
        public int TokenIsElevated;
    }
    private enum TOKEN_INFORMATION_CLASS
    {
        /// <summary>
        /// These numeric values are passed straight to GetTokenInformation, so they must match the
        /// Win32 TOKEN_INFORMATION_CLASS values.
        /// </summary>
        TokenElevation = 20,
        TokenIntegrityLevel = 25
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool AttachConsole(uint dwProcessId);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool AllocConsole();

    [DllImport("kernel32.dll")]
    private static extern IntPtr GetConsoleWindow();

    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool GetTokenInformation(IntPtr TokenHandle, TOKEN_INFORMATION_CLASS TokenInformationClass, IntPtr TokenInformation, int TokenInformationLength, out int ReturnLength);

    public static void DumpToConsole()
    {
        // Ensure we can actually print even for Windows apps.
        try { EnsureConsole(); } catch { /* ignore */ }

        Console.WriteLine(GetDump());
        Console.WriteLine("=== END DUMP ===");
    }

    public static string GetDump()
    {
        var sb = new StringBuilder();
        sb.AppendLine("=== IDENTITY / TOKEN DUMP ===");
        // Uses local time, not UTC.
        sb.AppendLine($"LocalTime: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
        sb.AppendLine();

        // ---------------------------
        // Process basics
        // ---------------------------
        try
        {
            // The Process object is disposed at the end of this try block.
            using var p = Process.GetCurrentProcess();
            sb.AppendLine("== Process ==");
            sb.AppendLine($"Name: {p.ProcessName}");
            sb.AppendLine($"PID: {p.Id}");
            sb.AppendLine($"SessionId: {p.SessionId}");
            sb.AppendLine($"Is64BitProcess: {Environment.Is64BitProcess}");
            sb.AppendLine($"BaseDir: {AppDomain.CurrentDomain.BaseDirectory}");
            sb.AppendLine();
        }
        catch (Exception ex)
        {
            sb.AppendLine("== Process ==");
            sb.AppendLine($"(failed) {ex.GetType().Name}: {ex.Message}");
            sb.AppendLine();
        }

        // ---------------------------
        // Environment basics
        // ---------------------------
        sb.AppendLine("== Environment ==");
        sb.AppendLine($"MachineName: {Environment.MachineName}");
        sb.AppendLine($"UserDomainName: {Environment.UserDomainName}");
        sb.AppendLine($"UserName: {Environment.UserName}");
        sb.AppendLine();

        // ---------------------------
        // Windows identity
        // ---------------------------
        try
        {
            using var id = WindowsIdentity.GetCurrent();
            var wp = new WindowsPrincipal(id);

            sb.AppendLine("== WindowsIdentity ==");
            sb.AppendLine($"Name: {id.Name}");
            sb.AppendLine($"AuthType: {id.AuthenticationType ?? "(null)"}");
            sb.AppendLine($"IsAuthenticated: {id.IsAuthenticated}");
            sb.AppendLine($"ImpersonationLevel: {id.ImpersonationLevel}");
            sb.AppendLine($"User SID: {id.User?.Value ?? "(null)"}");
            sb.AppendLine($"Owner SID: {id.Owner?.Value ?? "(null)"}");
            sb.AppendLine();

            sb.AppendLine("== Role checks ==");
            sb.AppendLine($"IsInRole(Administrator): {wp.IsInRole(WindowsBuiltInRole.Administrator)}");
            sb.AppendLine($"IsInRole(User): {wp.IsInRole(WindowsBuiltInRole.User)}");
            sb.AppendLine($"IsInRole(PowerUser): {wp.IsInRole(WindowsBuiltInRole.PowerUser)}");
            sb.AppendLine();

            // Locale-independent admin group check (SID)
            var adminSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            // A null Groups collection is reported as not a member.
            var isInAdminGroupBySid = id.Groups?.Contains(adminSid) ?? false;
            sb.AppendLine("== Admin group membership (SID) ==");
            sb.AppendLine($"MemberOf(Builtin\\Administrators): {isInAdminGroupBySid}");
            sb.AppendLine();

            // Token elevation / integrity (based on the actual token)
            sb.AppendLine("== Token ==");
            // id.Token is the raw handle of the identity, used here while the using-scoped id is
            // still alive.
            bool okElev = TryGetIsElevated(id.Token, out var isElevated);
            sb.AppendLine($"IsElevated: {(okElev ? isElevated.ToString() : "(unknown)")}");

            bool okInt = TryGetIntegrityLevel(id.Token, out var integrity);
            sb.AppendLine($"IntegrityLevel: {(okInt ? integrity : "(unknown)")}");
            sb.AppendLine();

            // Groups, with friendly names when possible
            sb.AppendLine("== Groups (SID -> Name) ==");
            if (id.Groups == null)
            {
                sb.AppendLine("(Groups is null)");
            }
            else
            {
                foreach (var g in id.Groups)
                {
                    try
                    {
                        // A group that fails to translate adds one failure line, and the loop
                        // moves on to the next group.
                        var sid = (SecurityIdentifier)g.Translate(typeof(SecurityIdentifier));
                        var name = TrySidToName(sid);
                        sb.AppendLine($"{sid.Value}  =>  {name}");
                    }
                    catch (Exception ex)
                    {
                        sb.AppendLine($"(group translate failed) {ex.GetType().Name}: {ex.Message}");
                    }
                }
            }

            sb.AppendLine();
            sb.AppendLine("== Claims ==");
            try
            {
                // Claims are enumerated under their own try, so a failure here leaves the earlier
                // sections intact.
                foreach (var c in id.Claims)
                    sb.AppendLine($"{c.Type} = {c.Value}");
            }
            catch (Exception ex)
            {
                sb.AppendLine($"(claims failed) {ex.GetType().Name}: {ex.Message}");
            }
        }
        catch (Exception ex)
        {
            sb.AppendLine("== WindowsIdentity ==");
            sb.AppendLine($"(failed) {ex.GetType().Name}: {ex.Message}");
        }

        return sb.ToString();
    }

    private static string TrySidToName(SecurityIdentifier sid)
    {
        try
        {
            // Translate throws when the SID can't be mapped to an account name, which yields
            // "(unresolved)".
            var nt = (NTAccount)sid.Translate(typeof(NTAccount));
            return nt.Value;
        }
        catch
        {
            return "(unresolved)";
        }
    }

    private static void EnsureConsole()
    {
        var hwnd = GetConsoleWindow();
        // A process that already has a console window needs no attach or allocation, and its
        // encoding is left as is.
        if (hwnd != IntPtr.Zero) return;

        // Tries the parent's console first, for example when launched from a terminal, and creates
        // a new console only if that fails.
        if (!AttachConsole(ATTACH_PARENT_PROCESS))
            AllocConsole();

        Console.OutputEncoding = Encoding.UTF8;
    }

    private static bool TryGetIsElevated(IntPtr token, out bool isElevated)
    {
        isElevated = false;
        try
        {
            // The buffer is exactly the struct size and is freed in finally, even on the early
            // return false.
            int size = Marshal.SizeOf<TOKEN_ELEVATION>();
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                if (!GetTokenInformation(token, TOKEN_INFORMATION_CLASS.TokenElevation, ptr, size, out _))
                    return false;

                var te = Marshal.PtrToStructure<TOKEN_ELEVATION>(ptr);
                // Any nonzero value counts as elevated.
                isElevated = te.TokenIsElevated != 0;
                return true;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }
        catch
        {
            return false;
        }
    }

    private static bool TryGetIntegrityLevel(IntPtr token, out string integrityLevel)
    {
        integrityLevel = "";

        try
        {
            // First call to get required size
            if (!GetTokenInformation(token, TOKEN_INFORMATION_CLASS.TokenIntegrityLevel, IntPtr.Zero, 0, out int size)
                && Marshal.GetLastWin32Error() != 122) // ERROR_INSUFFICIENT_BUFFER
                return false;

            // The first call, with a zero-length buffer, is expected to fail with error 122 and
            // report the needed size in size; any other failure aborts. That size is then
            // allocated here.
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                if (!GetTokenInformation(token, TOKEN_INFORMATION_CLASS.TokenIntegrityLevel, ptr, size, out _))
                    return false;

                // TOKEN_MANDATORY_LABEL: first member is SID_AND_ATTRIBUTES: first member is SID*
                IntPtr sidPtr = Marshal.ReadIntPtr(ptr);
                // sidPtr points into ptr's buffer, so the SecurityIdentifier is built before the
                // finally block frees it.
                var sid = new SecurityIdentifier(sidPtr);

                // Last sub-authority is the integrity RID
                int rid = GetSidRid(sid);
                // For example, the SID S-1-16-12288 yields RID 12288 = 0x3000, so the result is
                // "High". An unlisted RID, or -1 from a failed parse, becomes "Unknown (RID n)".
                integrityLevel = rid switch
                {
                    0x00001000 => "Low",
                    0x00002000 => "Medium",
                    0x00003000 => "High",
                    0x00004000 => "System",
                    0x00005000 => "ProtectedProcess",
                    _ => $"Unknown (RID {rid})"
                };

                return true;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }
        catch
        {
            return false;
        }
    }

    private static int GetSidRid(SecurityIdentifier sid)
    {
        // SID string looks like: S-1-16-12288
        var parts = sid.Value.Split('-');
        if (parts.Length == 0) return -1;
        // Takes the text after the last dash, so "S-1-16-8192" gives 8192. A non-numeric tail
        // returns -1.
        if (int.TryParse(parts[^1], out int rid)) return rid;
        return -1;
    }
}
