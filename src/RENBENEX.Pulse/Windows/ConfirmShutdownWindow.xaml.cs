/*
 * Shutdown confirmation dialog: Confirmed becomes true only when the shutdown button is clicked,
 * and any other close leaves it false.
 */
using System.Windows;

namespace RENBENEX.Pulse.Windows;

public partial class ConfirmShutdownWindow : Window
{
    public bool Confirmed { get; private set; }

    public ConfirmShutdownWindow(Window owner)
    {
        InitializeComponent();
        Owner = owner;
    }

    private void ShutdownNow_Click(object sender, RoutedEventArgs e)
    {
        Confirmed = true;
        Close();
    }
}
