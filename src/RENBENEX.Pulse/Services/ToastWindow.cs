/*
 * Builds and drives a borderless, always-on-top notification card that appears in the bottom-right
 * corner of the work area, fades in, and fades out after a timeout or a click. The constructor
 * builds the whole visual tree in code, including a scrolling, periodically pulsing heartbeat
 * trace and a styled Restart button. It starts the trace animations there and never stops them.
 * ShowToast is the entry point: it fills the texts, stores the click callback, decides from the
 * alert tier whether Restart is shown, and restarts the single shared close timer. Timer expiry, a
 * click on the card and a confirmed restart all end in HideToast, which hides the window instead
 * of closing it, so the same instance can be shown again.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Border = System.Windows.Controls.Border;
using Path = System.Windows.Shapes.Path;
using RENBENEX.Pulse.Models;
using Effect = System.Windows.Media.Effects.Effect;
using DropShadowEffect = System.Windows.Media.Effects.DropShadowEffect;

namespace RENBENEX.Pulse.Services;

/// <summary>
/// A single window instance is meant to be reused: ShowToast overwrites every per-toast value, and
/// hiding never disposes anything.
/// </summary>
internal sealed class ToastWindow : Window
{
    private readonly TextBlock _titleText;
    private readonly TextBlock _daysText;
    private readonly TextBlock _messageText;
    private readonly Border _messageBox;
    private readonly TextBlock _hintText;
    private readonly Rectangle _accentBar;
    private readonly Button _restartButton;
    /// <summary>
    /// Created once in the constructor and shared by every ShowToast call, so a new toast restarts
    /// the countdown instead of adding a second one.
    /// </summary>
    private readonly DispatcherTimer _closeTimer;

    /// <summary>
    /// Replaced on each ShowToast and invoked only when the card body, not the Restart button, is
    /// clicked.
    /// </summary>
    private Action? _onClick;

    public ToastWindow()
    {
        // The size is fixed and also feeds PositionBottomRight, which subtracts Width and Height
        // from the work-area edges.
        Width = 420;
        Height = 230;

        WindowStyle = WindowStyle.None;
        ResizeMode = ResizeMode.NoResize;
        // WPF only accepts AllowsTransparency together with WindowStyle.None, and the transparent
        // background lets the rounded card and its drop shadow show without a rectangular frame.
        AllowsTransparency = true;
        Background = Brushes.Transparent;
        Topmost = true;
        ShowInTaskbar = false;
        // With ShowActivated false and ShowInTaskbar false, showing the toast does not take
        // keyboard focus from the window the user is working in.
        ShowActivated = false;

        // The outer border carries only the shadow, and the inner card carries the fill and
        // outline, so the card's translucent gradient is not affected by the effect.
        var outerBorder = new Border
        {
            CornerRadius = new CornerRadius(16),
            Effect = new DropShadowEffect
            {
                BlurRadius = 26,
                ShadowDepth = 10,
                Opacity = 0.40
            }
        };

        var card = new Border
        {
            CornerRadius = new CornerRadius(16),
            Background = new LinearGradientBrush(
                Color.FromArgb(245, 24, 24, 24),
                Color.FromArgb(235, 10, 10, 10),
                90),
            BorderBrush = new LinearGradientBrush(
                Color.FromArgb(90, 255, 255, 255),
                Color.FromArgb(30, 255, 255, 255),
                90),
            BorderThickness = new Thickness(1)
        };

        var grid = new Grid();
        // Column 0 is a fixed 8 px strip for the accent bar, and column 1 takes all the remaining
        // width for the text content.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        _accentBar = new Rectangle
        {
            RadiusX = 6,
            RadiusY = 6,
            Fill = new SolidColorBrush(Color.FromRgb(18, 121, 131))
        };
        // Grid.SetColumn is set before the element is added to the grid, so the column applies
        // when the child is added.
        Grid.SetColumn(_accentBar, 0);
        grid.Children.Add(_accentBar);

        var content = new Border
        {
            Padding = new Thickness(18, 14, 18, 14)
        };
        Grid.SetColumn(content, 1);

        var stack = new StackPanel
        {
            Orientation = Orientation.Vertical
        };

        var topRow = new StackPanel
        {
            Orientation = Orientation.Horizontal
        };

        _titleText = new TextBlock
        {
            FontSize = 15.5,
            FontWeight = FontWeights.SemiBold,
            Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255)),
            TextTrimming = TextTrimming.CharacterEllipsis,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 10, 0)
        };

       // ===== LIFE SCROLL ANIMATION =====
var lifeCanvas = new Canvas
{
    Width = 70,
    Height = 20,
    VerticalAlignment = VerticalAlignment.Center,
    ClipToBounds = true
};

// Define the ECG trace (600 px wide, baseline at y=10)

var ecgSegment = Geometry.Parse(
    "M -300,10 " +
    "L -295,10 L -294,9.2 L -293,10.8 L -292,10 " +
    "L -287,10 L -286,8.5 L -285,11.5 L -284,10 " +
    "L -279,10 L -278,9 L -277,11 L -276,10 " +
    "L -271,10 L -269,3 L -267,17 L -265,10 " +
    "L -261,10 L -260,8 L -259,12 L -258,10 " +
    "L -253,10 L -252,9.5 L -251,10.5 L -250,10 " +
    "L -245,10 L -244,7.5 L -243,12.5 L -242,10 " +
    "L -237,10 L -235,2 L -233,18 L -231,10 " +
    "L -227,10 L -226,8.8 L -225,11.2 L -224,10 " +
    "L -219,10 L -218,9.3 L -217,10.7 L -216,10 " +
    "L -211,10 L -209,4 L -207,16 L -205,10 " +
    "L -201,10 L -200,8.2 L -199,11.8 L -198,10 " +
    "L -193,10 L -192,9 L -191,11 L -190,10 " +
    "L -185,10 L -184,7 L -183,13 L -182,10 " +
    "L -177,10 L -175,1.5 L -173,18.5 L -171,10 " +
    "L -167,10 L -166,8.5 L -165,11.5 L -164,10 " +
    "L -159,10 L -158,9.2 L -157,10.8 L -156,10 " +
    "L -151,10 L -149,3.5 L -147,16.5 L -145,10 " +
    "L -141,10 L -140,8 L -139,12 L -138,10 " +
    "L -133,10 L -132,9.5 L -131,10.5 L -130,10 " +
    "L -125,10 L -124,8.3 L -123,11.7 L -122,10 " +
    "L -117,10 L -115,2.5 L -113,17.5 L -111,10 " +
    "L -107,10 L -106,8.7 L -105,11.3 L -104,10 " +
    "L -99,10 L -98,9 L -97,11 L -96,10 " +
    "L -91,10 L -89,4.5 L -87,15.5 L -85,10 " +
    "L -81,10 L -80,8.1 L -79,11.9 L -78,10 " +
    "L -73,10 L -72,9.4 L -71,10.6 L -70,10 " +
    "L -65,10 L -64,7.8 L -63,12.2 L -62,10 " +
    "L -57,10 L -55,1 L -53,19 L -51,10 " +
    "L -47,10 L -46,8.6 L -45,11.4 L -44,10 " +
    "L -39,10 L -38,9.1 L -37,10.9 L -36,10 " +
    "L -31,10 L -29,3.2 L -27,16.8 L -25,10 " +
    "L -21,10 L -20,8.4 L -19,11.6 L -18,10 " +
    "L -13,10 L -12,9.6 L -11,10.4 L -10,10 " +
    "L -5,10 L -4,8 L -3,12 L -2,10 " +
    "L 3,10 L 5,2 L 7,18 L 9,10 " +
    "L 13,10 L 14,8.9 L 15,11.1 L 16,10 " +
    "L 21,10 L 22,9 L 23,11 L 24,10 " +
    "L 29,10 L 31,4.2 L 33,15.8 L 35,10 " +
    "L 39,10 L 40,8.3 L 41,11.7 L 42,10 " +
    "L 47,10 L 48,9.5 L 49,10.5 L 50,10 " +
    "L 55,10 L 56,7.5 L 57,12.5 L 58,10 " +
    "L 63,10 L 65,1.8 L 67,18.2 L 69,10 " +
    "L 73,10 L 74,8.7 L 75,11.3 L 76,10 " +
    "L 81,10 L 82,9.2 L 83,10.8 L 84,10 " +
    "L 89,10 L 91,3.8 L 93,16.2 L 95,10 " +
    "L 99,10 L 100,8.5 L 101,11.5 L 102,10 " +
    "L 107,10 L 108,9.3 L 109,10.7 L 110,10 " +
    "L 115,10 L 116,7.2 L 117,12.8 L 118,10 " +
    "L 123,10 L 125,2.3 L 127,17.7 L 129,10 " +
    "L 133,10 L 134,8.8 L 135,11.2 L 136,10 " +
    "L 141,10 L 142,9 L 143,11 L 144,10 " +
    "L 149,10 L 151,4.7 L 153,15.3 L 155,10 " +
    "L 159,10 L 160,8.2 L 161,11.8 L 162,10 " +
    "L 167,10 L 168,9.5 L 169,10.5 L 170,10 " +
    "L 175,10 L 176,8 L 177,12 L 178,10 " +
    "L 183,10 L 185,1.5 L 187,18.5 L 189,10 " +
    "L 193,10 L 194,8.6 L 195,11.4 L 196,10 " +
    "L 201,10 L 202,9.1 L 203,10.9 L 204,10 " +
    "L 209,10 L 211,3.6 L 213,16.4 L 215,10 " +
    "L 219,10 L 220,8.3 L 221,11.7 L 222,10 " +
    "L 227,10 L 228,9.4 L 229,10.6 L 230,10 " +
    "L 235,10 L 236,7.7 L 237,12.3 L 238,10 " +
    "L 243,10 L 245,2.1 L 247,17.9 L 249,10 " +

   "L 253,10 L 254,8.9 L 255,11.1 L 256,10 " +
    "L 262,10 L 264,5 L 266,15 L 268,10 " +
    "L 274,10 L 276,1 L 278,19 L 280,10 " +
    "L 286,10 L 288,6 L 289,14 L 290,10 " +
    "L 296,10 L 297,8 L 298,12 L 299,10 " +
    "L 300,10"
);

// Assign Data
var trace1 = new Path 
{ 
    StrokeThickness = 2, 
    StrokeLineJoin = PenLineJoin.Round,
    Data = ecgSegment
};
// Both paths share one Geometry instance, so the trace shape is defined once and the second copy
// only differs by its translation.
var trace2 = new Path { StrokeThickness = 2, StrokeLineJoin = PenLineJoin.Round, Data = ecgSegment };

// Colors (Cyan Pulse Theme)
var cyanBrush = new SolidColorBrush(Color.FromRgb(18, 201, 211));
// Both strokes use the same brush object, so the colour animation started on cyanBrush further
// down flashes both traces at once.
trace1.Stroke = cyanBrush;
trace2.Stroke = cyanBrush;

// Sliding Animation Logic
// Move from 0 to -600 pixels (completely off the left)
double scrollSpeedSeconds = 15.0; // Scroll speed

// Translate (Move Left) Animation 1
var trans1 = new TranslateTransform(0, 0);
trace1.RenderTransform = trans1;

var anim1 = new DoubleAnimation(0, -600, TimeSpan.FromSeconds(scrollSpeedSeconds))
{
    RepeatBehavior = RepeatBehavior.Forever,
    EasingFunction = new LinearInterpolationEase()
};

// Translate (Move Left) Animation 2 (Starts at 600, goes to 0)
var trans2 = new TranslateTransform(600, 0);
trace2.RenderTransform = trans2;

lifeCanvas.Children.Add(trace1);
lifeCanvas.Children.Add(trace2);

// trace2 always sits exactly 600 px to the right of trace1, the full width of the path (-300 to
// 300). When trace1's right end reaches x = 300 + offset, trace2's left end starts there, so the
// 70 px canvas never shows a gap. At the end of a cycle trace2 is back at 0, where trace1
// restarts, which makes the loop seamless. The speed is 600 px / 15 s = 40 px per second.
var anim2 = new DoubleAnimation(600, 0, TimeSpan.FromSeconds(scrollSpeedSeconds))
{
    RepeatBehavior = RepeatBehavior.Forever,
    EasingFunction = new LinearInterpolationEase()
};

// Both animations start in the same call, so their 15 s cycles stay in phase and the 600 px
// spacing holds.
trans1.BeginAnimation(TranslateTransform.XProperty, anim1);
trans2.BeginAnimation(TranslateTransform.XProperty, anim2);

// === PULSE ANIMATION ===
// Every 5 seconds the trace briefly swells and settles back.

var pulseScale = new ScaleTransform(1, 1);
// The scale is a render transform, so the canvas visually grows around its centre without changing
// the layout of the title row.
lifeCanvas.RenderTransform = pulseScale;
lifeCanvas.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);

// Create a spike + recover profile:
//  • Flat at 1.0 for 2.0s
//  • Rapid spike to 1.25x over 120ms
//  • Recover to 1.0 over 180ms
//  • Rest to end of cycle (5s)
var pulseXAnim = new DoubleAnimationUsingKeyFrames();
// Each cycle lasts until the last key frame at 5 s, so the 15 s scroll spans exactly three pulses.
pulseXAnim.RepeatBehavior = RepeatBehavior.Forever;
pulseXAnim.KeyFrames.Add(new EasingDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));

// Peak
pulseXAnim.KeyFrames.Add(new EasingDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.00))));
// The spike runs from 2.00 s to 2.12 s (120 ms) with an ease-out, and the fall back to 1.0 takes
// 2.30 - 2.12 = 180 ms with an ease-in.
pulseXAnim.KeyFrames.Add(new EasingDoubleKeyFrame(1.25, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.12)), new CubicEase { EasingMode = EasingMode.EaseOut })); // 120ms peak
pulseXAnim.KeyFrames.Add(new EasingDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.30)), new CubicEase { EasingMode = EasingMode.EaseIn }));  // 180ms recovery
pulseXAnim.KeyFrames.Add(new EasingDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(5.0)))); // Rest of cycle

var pulseYAnim = new DoubleAnimationUsingKeyFrames();
pulseYAnim.RepeatBehavior = RepeatBehavior.Forever;
pulseYAnim.KeyFrames.Add(new EasingDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));

// Peak
pulseYAnim.KeyFrames.Add(new EasingDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.00))));
pulseYAnim.KeyFrames.Add(new EasingDoubleKeyFrame(1.25, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.12)), new CubicEase { EasingMode = EasingMode.EaseOut })); // 120ms peak
pulseYAnim.KeyFrames.Add(new EasingDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.30)), new CubicEase { EasingMode = EasingMode.EaseIn }));  // 180ms recovery
pulseYAnim.KeyFrames.Add(new EasingDoubleKeyFrame(1.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(5.0)))); // Rest of cycle

// X and Y use identical key frames, so the canvas scales uniformly, for example to 87.5 x 25 at
// the 1.25 peak.
pulseScale.BeginAnimation(ScaleTransform.ScaleXProperty, pulseXAnim);
pulseScale.BeginAnimation(ScaleTransform.ScaleYProperty, pulseYAnim);

// Synchronize thickness animation
var thicknessAnim = new DoubleAnimationUsingKeyFrames();
thicknessAnim.RepeatBehavior = RepeatBehavior.Forever;
thicknessAnim.KeyFrames.Add(new EasingDoubleKeyFrame(2.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));

// Peak
thicknessAnim.KeyFrames.Add(new EasingDoubleKeyFrame(2.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.00))));
thicknessAnim.KeyFrames.Add(new EasingDoubleKeyFrame(3.5, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.12)), new CubicEase { EasingMode = EasingMode.EaseOut }));
thicknessAnim.KeyFrames.Add(new EasingDoubleKeyFrame(2.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.30)), new CubicEase { EasingMode = EasingMode.EaseIn }));
thicknessAnim.KeyFrames.Add(new EasingDoubleKeyFrame(2.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(5.0))));

trace1.BeginAnimation(Shape.StrokeThicknessProperty, thicknessAnim);
// Each trace gets its own copy of the timeline, and both start in the same moment as the scale
// animations, so the line thickens from 2 to 3.5 exactly while the canvas swells.
trace2.BeginAnimation(Shape.StrokeThicknessProperty, thicknessAnim.Clone());

// Brightness flare at spike peak
var colorAnim = new ColorAnimationUsingKeyFrames();
colorAnim.RepeatBehavior = RepeatBehavior.Forever;
colorAnim.KeyFrames.Add(new DiscreteColorKeyFrame(Color.FromRgb(18, 201, 211), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
// Discrete key frames jump rather than blend: the colour holds the base cyan until 2.12 s,
// switches to the bright flare until 2.30 s, then snaps back for the rest of the 5 s cycle.
colorAnim.KeyFrames.Add(new DiscreteColorKeyFrame(Color.FromRgb(18, 201, 211), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.00))));

// Peak flare
colorAnim.KeyFrames.Add(new DiscreteColorKeyFrame(Color.FromRgb(95, 255, 255), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.12)))); // Hot cyan flash
colorAnim.KeyFrames.Add(new DiscreteColorKeyFrame(Color.FromRgb(18, 201, 211), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.30))));
colorAnim.KeyFrames.Add(new DiscreteColorKeyFrame(Color.FromRgb(18, 201, 211), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(5.0))));

// The brush is animated instead of each Path's Stroke, because both traces reference this one
// brush.
cyanBrush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnim);

// ==========================
        topRow.Children.Add(_titleText);
        topRow.Children.Add(lifeCanvas);

        _daysText = new TextBlock
        {
            Margin = new Thickness(0, 4, 0, 0),
            FontSize = 12.5,
            Foreground = new SolidColorBrush(Color.FromRgb(200, 200, 200)),
            TextTrimming = TextTrimming.CharacterEllipsis
        };

        _messageText = new TextBlock
        {
            FontSize = 13.25,
            Foreground = new SolidColorBrush(Color.FromRgb(235, 235, 235)),
            TextWrapping = TextWrapping.Wrap,
            LineHeight = 18
        };

        _messageBox = new Border
        {
            Margin = new Thickness(0, 10, 0, 0),
            Padding = new Thickness(12, 10, 12, 10),
            CornerRadius = new CornerRadius(12),
            Background = Brushes.Transparent,
            BorderBrush = new SolidColorBrush(Color.FromArgb(40, 255, 255, 255)),
            BorderThickness = new Thickness(1),
            Child = _messageText
        };

        _restartButton = new Button
        {
            Margin = new Thickness(0, 12, 0, 0),
            Height = 34,
            Content = "Restart",
            Visibility = Visibility.Collapsed,
            Foreground = Brushes.White,
            Padding = new Thickness(14, 6, 14, 6),
            FontWeight = FontWeights.SemiBold,
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center
        };

        // The hover brushes are applied only through the template trigger below; the normal ones
        // are set directly on the button.
        var redNormal = new SolidColorBrush(Color.FromRgb(232, 31, 31));
        var redLighter = new SolidColorBrush(Color.FromRgb(255, 51, 51));
        var redHover = new SolidColorBrush(Color.FromRgb(200, 58, 58));
        var redHoverBorder = new SolidColorBrush(Color.FromRgb(226, 85, 85));

        var template = new ControlTemplate(typeof(Button));
        var border = new System.Windows.FrameworkElementFactory(typeof(Border));
        // The name lets the trigger setters target this template border directly, overriding the
        // TemplateBinding values while the mouse is over the button.
        border.Name = "border";
        border.SetValue(Border.CornerRadiusProperty, new CornerRadius(0));
        border.SetValue(Border.BackgroundProperty, new System.Windows.TemplateBindingExtension(Button.BackgroundProperty));
        border.SetValue(Border.BorderBrushProperty, new System.Windows.TemplateBindingExtension(Button.BorderBrushProperty));
        border.SetValue(Border.BorderThicknessProperty, new System.Windows.TemplateBindingExtension(Button.BorderThicknessProperty));

        var contentPresenter = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.ContentPresenter));
        contentPresenter.SetValue(System.Windows.FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center);
        contentPresenter.SetValue(System.Windows.FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        border.AppendChild(contentPresenter);

        template.VisualTree = border;

        // When IsMouseOver turns false, the setters are removed, and the border falls back to the
        // button's own Background and BorderBrush through the template bindings.
        var trigger = new Trigger { Property = Button.IsMouseOverProperty, Value = true };
        trigger.Setters.Add(new Setter(Button.BackgroundProperty, redHover, "border"));
        trigger.Setters.Add(new Setter(Button.BorderBrushProperty, redHoverBorder, "border"));
        template.Triggers.Add(trigger);

        _restartButton.Template = template;
        _restartButton.Background = redNormal;
        _restartButton.BorderBrush = redLighter;
        _restartButton.BorderThickness = new Thickness(1);
        // The button has its own click path; the window-level mouse handler skips clicks from it
        // via IsFromButton.
        _restartButton.Click += (_, __) => ConfirmAndRestart();

        _hintText = new TextBlock
        {
            Margin = new Thickness(22, 12, 0, 0),
            FontSize = 11.5,
            Foreground = new SolidColorBrush(Color.FromRgb(190, 190, 190))
        };

        stack.Children.Add(topRow);
        stack.Children.Add(_daysText);
        stack.Children.Add(_messageBox);
        stack.Children.Add(_restartButton);
        stack.Children.Add(_hintText);

        content.Child = stack;
        grid.Children.Add(content);

        card.Child = grid;
        outerBorder.Child = card;
        Content = outerBorder;

        // The window starts invisible, and ShowToast fades it to 1 after Show, so it never flashes
        // in at full opacity.
        Opacity = 0;

        MouseLeftButtonUp += (_, e) =>
        {
            // A mouse-up inside the Restart button also bubbles to the window, so without this
            // check one click would both open the restart prompt and fire the card callback.
            if (IsFromButton(e.OriginalSource))
                return;

            try
            {
                // Any exception thrown by the callback is swallowed, so the toast still hides
                // afterwards.
                _onClick?.Invoke();
            }
            catch
            {
                // Intencionado: si el click falla, no queremos romper la UI.
            }
            HideToast();
        };

        _closeTimer = new DispatcherTimer();
        _closeTimer.Tick += (_, __) => HideToast();

        // Positioning also runs again on every ShowToast, so a toast shown after a work-area
        // change still lands in the corner.
        Loaded += (_, __) => PositionBottomRight();
    }

    private bool IsFromButton(object src)
    {
        // Si el click venía del botón, ignoramos.
        DependencyObject? current = src as DependencyObject;
        // Walks from the clicked element up through its visual parents. It returns true at the
        // first Button found, and false once the root is passed, or when the source is not a
        // DependencyObject.
        while (current != null)
        {
            if (current is System.Windows.Controls.Button)
                return true;

            current = VisualTreeHelper.GetParent(current);
        }

        return false;
    }

    /// <summary>
    /// It can be called while a toast is already showing. In that case it only replaces the content
    /// and callback, fades back to full opacity and restarts the timer, without calling Show again.
    /// </summary>
    public void ShowToast(string title, string message, int timeoutMs, Action onClick, AlertTier tier, int days)
    {
        _onClick = onClick;

        _titleText.Text = title;
        // For example, days = 12 gives "12 days"; the value is inserted as is, with no range
        // check.
        _daysText.Text = $"{days} days";

        _messageText.Text = message;

        // The padding and accent colour are reassigned on every call, so each toast starts from
        // the same look whatever the previous one used.
        _messageBox.Padding = new Thickness(12, 25, 12, 25);

        _accentBar.Fill = new SolidColorBrush(Color.FromRgb(18, 121, 131));
        // The Restart button is shown only for Tier2StrongWarning; every other tier collapses it,
        // which also removes its space from the layout.
        _restartButton.Visibility = tier == AlertTier.Tier2StrongWarning ? Visibility.Visible : Visibility.Collapsed;

        PositionBottomRight();

        // Stopping before setting Interval and starting again restarts the full countdown from
        // this call.
        _closeTimer.Stop();
        // The timeout has a floor of one second: for example, 500, 0 or a negative value all
        // become 1000 ms, while 8000 stays 8000 ms.
        _closeTimer.Interval = TimeSpan.FromMilliseconds(Math.Max(1000, timeoutMs));

        // Show is called only while hidden, because calling it on a visible window would have no
        // effect here.
        if (!IsVisible)
            Show();

        // FadeTo sets no From, so it continues from the current opacity, including partway through
        // a running fade-out.
        FadeTo(1.0);

        _closeTimer.Start();
    }

    /// <summary>
    /// Asks for confirmation and, only on Yes, runs the Windows shutdown command with /r /t 0,
    /// which requests an immediate restart.
    /// </summary>
    private void ConfirmAndRestart()
    {
        var result = System.Windows.MessageBox.Show(
            "Do you want to reboot your computer now?\n¿Quieres reiniciar tu ordenador ahora?",
            "RENBENEX Pulse",
            System.Windows.MessageBoxButton.YesNo,
            System.Windows.MessageBoxImage.Warning);

        // Any answer other than Yes leaves the toast visible, with its close timer still running.
        if (result != System.Windows.MessageBoxResult.Yes)
            return;

        try
        {
            // The process is started hidden and without the shell. A failure to launch it is
            // swallowed, and the toast is hidden either way.
            Process.Start(new ProcessStartInfo
            {
                FileName = "shutdown",
                Arguments = "/r /t 0",
                UseShellExecute = false,
                CreateNoWindow = true
            });
        }
        catch
        {
            // No pasa nada si no podemos reiniciar.
        }

        HideToast();
    }

    private void HideToast()
    {
        // The timer is stopped first so a pending Tick cannot call HideToast again during the
        // fade.
        _closeTimer.Stop();

        var anim = new DoubleAnimation
        {
            To = 0,
            Duration = TimeSpan.FromMilliseconds(180),
            EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseIn }
        };

        // Hide runs only after the 180 ms fade to 0 completes, and the window is hidden rather
        // than closed, so ShowToast can reuse it.
        anim.Completed += (_, __) => Hide();
        BeginAnimation(OpacityProperty, anim);
    }

    private void FadeTo(double opacity)
    {
        // Uses the same 180 ms duration and easing as HideToast, so fade-in and fade-out take the
        // same time.
        var anim = new DoubleAnimation
        {
            To = opacity,
            Duration = TimeSpan.FromMilliseconds(180),
            EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseIn }
        };

        BeginAnimation(OpacityProperty, anim);
    }

    private void PositionBottomRight()
    {
        // WorkArea is the primary screen area outside the taskbar, in device-independent units, so
        // the toast sits above the taskbar.
        var work = SystemParameters.WorkArea;

        // The toast keeps a 16-unit margin from the right and bottom edges. For example, with a
        // 1920 x 1040 work area, Left = 1920 - 420 - 16 = 1484 and Top = 1040 - 230 - 16 = 794.
        Left = work.Right - Width - 16;
        Top = work.Bottom - Height - 16;
    }
}
