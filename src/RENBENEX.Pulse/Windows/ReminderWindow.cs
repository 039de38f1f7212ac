/*
 * Builds a borderless, always-on-top reminder card entirely in code. It tells the user how many
 * days the PC has been running and, at the strongest warning tier, offers to restart. The
 * constructor assembles the visual tree: shadow, card, accent bar, a header with an animated
 * heartbeat marquee and a close button, the day count, the message box and a hidden restart
 * button. It also starts looping animations that run for the window's lifetime. Callers then pass
 * a tier and a day count to SetContent, which rewrites the text and decides whether the restart
 * button is shown. The restart button asks for confirmation before launching the system restart
 * command and closing the window.
 */
using RENBENEX.Pulse.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Clipboard = System.Windows.Clipboard;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;

namespace RENBENEX.Pulse.Windows;

/// <summary>
/// Popup window whose element fields let SetContent change the card after construction.
/// </summary>
public sealed class ReminderWindow : Window
{
    private readonly TextBlock _titleText;
    /// <summary>
    /// SetContent rewrites the days text, message text, message box padding, accent bar fill and
    /// restart button visibility on every call.
    /// </summary>
    private readonly TextBlock _daysText;
    private readonly TextBlock _messageText;
    private readonly Border _messageBox;
    private readonly Button _restartButton;
    private readonly Rectangle _accentBar;
    private readonly Button _closeButton;

    public ReminderWindow()
    {
        // The window has a fixed 420 by 250 size with resizing disabled, and nothing in the tree
        // scrolls.
        Width = 420;
        Height = 250;
        // WindowStyle.None, AllowsTransparency and a transparent background together remove the
        // frame, so only the rounded card and its shadow are drawn. WPF requires WindowStyle.None
        // whenever AllowsTransparency is true.
        WindowStyle = WindowStyle.None;
        ResizeMode = ResizeMode.NoResize;
        AllowsTransparency = true;
        Background = Brushes.Transparent;
        Topmost = true;
        ShowInTaskbar = false;

        // This outer border exists only to carry the drop shadow. It shares the card's 16 px
        // corner radius so the shadow follows the rounded outline.
        var shadow = new Border
        {
            CornerRadius = new CornerRadius(16),
            Effect = new DropShadowEffect
            {
                BlurRadius = 26,
                ShadowDepth = 10,
                Opacity = 0.40
            }
        };

        // The card is a near-black, slightly translucent vertical gradient (angle 90) with a faint
        // white edge that fades downward.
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

        // Two columns: a fixed 8 px strip for the accent bar and a star column that gives all
        // remaining width to the content.
        var root = new Grid();
        root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8) });
        root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        // Teal accent strip on the left. SetContent assigns this same colour again on each call.
        _accentBar = new Rectangle
        {
            RadiusX = 6,
            RadiusY = 6,
            Fill = new SolidColorBrush(Color.FromRgb(18, 121, 131))
        };
        Grid.SetColumn(_accentBar, 0);
        root.Children.Add(_accentBar);

        var content = new Border
        {
            Padding = new Thickness(18, 14, 18, 14)
        };
        Grid.SetColumn(content, 1);

        var stack = new StackPanel
        {
            Orientation = System.Windows.Controls.Orientation.Vertical
        };

        // The star column holds the title and marquee, and the fixed 28 px column holds the 26 px
        // close button.
        var headerGrid = new Grid();
        headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(28) });

        var titleStack = new StackPanel
        {
            Orientation = System.Windows.Controls.Orientation.Horizontal,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(titleStack, 0);

        _titleText = new TextBlock
        {
            FontSize = 15.5,
            FontWeight = FontWeights.SemiBold,
            Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255)),
            TextTrimming = TextTrimming.CharacterEllipsis,
            Text = "RENBENEX Pulse",
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 10, 0)
        };

        // 70 by 20 viewport for the heartbeat marquee. ClipToBounds hides everything of the far
        // wider path outside it, so only a 70-unit slice shows at any moment.
        var marqueeCanvas = new Canvas
        {
            Width = 70,
            Height = 20,
            VerticalAlignment = VerticalAlignment.Center,
            ClipToBounds = true
        };

        titleStack.Children.Add(_titleText);
        titleStack.Children.Add(marqueeCanvas);

        _closeButton = new Button
        {
            Content = "×",
            Width = 26,
            Height = 26,
            FontSize = 16,
            Padding = new Thickness(0),
            Background = Brushes.Transparent,
            BorderBrush = Brushes.Transparent,
            BorderThickness = new Thickness(0),
            Foreground = new SolidColorBrush(Color.FromRgb(220, 220, 220))
        };

        // This template replaces the default button chrome with a rounded Border named
        // closeBorder, whose background is bound to the button's Background. The Border holds a
        // centred ContentPresenter for the "×".
        var closeTemplate = new ControlTemplate(typeof(Button));
        var closeBorderFactory = new FrameworkElementFactory(typeof(Border));
        closeBorderFactory.Name = "closeBorder";
        closeBorderFactory.SetValue(Border.CornerRadiusProperty, new CornerRadius(4));
        closeBorderFactory.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
        
        var cpFactory = new FrameworkElementFactory(typeof(ContentPresenter));
        cpFactory.SetValue(ContentPresenter.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center);
        cpFactory.SetValue(ContentPresenter.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
        closeBorderFactory.AppendChild(cpFactory);
        closeTemplate.VisualTree = closeBorderFactory;

        // While the pointer is over the button, the trigger sets a translucent white background on
        // closeBorder by name and a white foreground on the button itself. Both revert when the
        // pointer leaves.
        var closeTrigger = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
        closeTrigger.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Color.FromArgb(40, 255, 255, 255)), "closeBorder"));
        closeTrigger.Setters.Add(new Setter(Control.ForegroundProperty, new SolidColorBrush(Color.FromRgb(255, 255, 255))));
        closeTemplate.Triggers.Add(closeTrigger);

        _closeButton.Template = closeTemplate;
        // Dismissal is immediate, with no confirmation.
        _closeButton.Click += (_, __) => Close();
        Grid.SetColumn(_closeButton, 1);

        headerGrid.Children.Add(titleStack);
        headerGrid.Children.Add(_closeButton);

        // The heartbeat trace runs along the baseline y = 10 from x = -300 to x = 300, a 600-unit
        // span. Its spikes stay between y = 1 and y = 19, inside the 20-high canvas. The copy
        // offset and the animation distance below both depend on this 600 width, so changing the
        // span without them breaks the seamless loop.
        var pathData = "M -300,10 " +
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
                       "L 253,10 L 254,8.9 L 255,11.1 L 256,10" +
                       "L 262,10 L 264,5  L 266,15  L 268,10" +
                       "L 274,10 L 276,1  L 278,19  L 280,10" +
                       "L 286,10 L 288,6  L 289,14  L 290,10" +
                       "L 296,10 L 297,8  L 298,12  L 299,10" +
                       "L 300,10";

        // Two identical paths are needed because a single 600-wide copy scrolling left would leave
        // an empty gap behind it; the second copy follows directly after the first.
        var pulseStroke1 = new Path
        {
            StrokeThickness = 2.0,
            StrokeLineJoin = PenLineJoin.Round,
            Data = Geometry.Parse(pathData)
        };

        var pulseStroke2 = new Path
        {
            StrokeThickness = 2.0,
            StrokeLineJoin = PenLineJoin.Round,
            Data = Geometry.Parse(pathData)
        };

        // Both strokes share one brush, so the colour animation started on it later recolours both
        // paths at once.
        var strokeBrush = new SolidColorBrush(Color.FromRgb(18, 201, 211));
        pulseStroke1.Stroke = strokeBrush;
        pulseStroke2.Stroke = strokeBrush;

        // The second copy starts 600 units to the right, exactly one path width, so its left end
        // meets the first copy's right end.
        var t1 = new TranslateTransform(0, 0);
        var t2 = new TranslateTransform(600, 0);
        pulseStroke1.RenderTransform = t1;
        pulseStroke2.RenderTransform = t2;

        marqueeCanvas.Children.Add(pulseStroke1);
        marqueeCanvas.Children.Add(pulseStroke2);

        // Both translations move 600 units in 15 s, which is 40 units per second. Example: at the
        // end of a cycle, copy 1 sits at -600, off to the left, and copy 2 sits at 0. The loop
        // then resets copy 1 to 0 and copy 2 to 600, which shows the same slice in the canvas, so
        // the wrap is invisible.
        double animSeconds = 15.0;
        var animX = new DoubleAnimation
        {
            From = 0,
            To = -600,
            Duration = TimeSpan.FromSeconds(animSeconds),
            RepeatBehavior = RepeatBehavior.Forever,
            EasingFunction = new LinearInterpolationEase()
        };
        var animX2 = new DoubleAnimation
        {
            From = 600,
            To = 0,
            Duration = TimeSpan.FromSeconds(animSeconds),
            RepeatBehavior = RepeatBehavior.Forever,
            EasingFunction = new LinearInterpolationEase()
        };
        t1.BeginAnimation(TranslateTransform.XProperty, animX);
        t2.BeginAnimation(TranslateTransform.XProperty, animX2);

        // The pulse scales the whole canvas about its centre (origin 0.5, 0.5), so the beat grows
        // evenly outward instead of from the top-left corner.
        var scale = new ScaleTransform(1, 1);
        marqueeCanvas.RenderTransform = scale;
        marqueeCanvas.RenderTransformOrigin = new Point(0.5, 0.5);

        // Five-second beat cycle. The scale holds at 1 until 2.0 s, eases out to 1.25 by 2.12 s,
        // and eases back in to 1 by 2.30 s. It then holds until 5.0 s, and that last key frame
        // sets the length of each repeat.
        var pulseAnim = new DoubleAnimationUsingKeyFrames
        {
            RepeatBehavior = RepeatBehavior.Forever
        };
        
        pulseAnim.KeyFrames.Add(new EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
        pulseAnim.KeyFrames.Add(new EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.0))));
        pulseAnim.KeyFrames.Add(new EasingDoubleKeyFrame(1.25, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.12)), new CubicEase { EasingMode = EasingMode.EaseOut }));
        pulseAnim.KeyFrames.Add(new EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.30)), new CubicEase { EasingMode = EasingMode.EaseIn }));
        pulseAnim.KeyFrames.Add(new EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(5.0))));

        // One timeline drives both X and Y, so the canvas keeps its proportions during the beat.
        scale.BeginAnimation(ScaleTransform.ScaleXProperty, pulseAnim);
        scale.BeginAnimation(ScaleTransform.ScaleYProperty, pulseAnim);

        // Stroke thickness uses the same key times as the scale, going from 2.0 to 3.5 and back,
        // so line weight and size peak together.
        var thicknessAnim = new DoubleAnimationUsingKeyFrames
        {
            RepeatBehavior = RepeatBehavior.Forever
        };
        thicknessAnim.KeyFrames.Add(new EasingDoubleKeyFrame(2.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
        thicknessAnim.KeyFrames.Add(new EasingDoubleKeyFrame(2.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.0))));
        thicknessAnim.KeyFrames.Add(new EasingDoubleKeyFrame(3.5, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.12)), new CubicEase { EasingMode = EasingMode.EaseOut }));
        thicknessAnim.KeyFrames.Add(new EasingDoubleKeyFrame(2.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.30)), new CubicEase { EasingMode = EasingMode.EaseIn }));
        thicknessAnim.KeyFrames.Add(new EasingDoubleKeyFrame(2.0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(5.0))));

        pulseStroke1.BeginAnimation(Shape.StrokeThicknessProperty, thicknessAnim);
        // The second stroke gets a clone of the thickness timeline rather than the same instance.
        pulseStroke2.BeginAnimation(Shape.StrokeThicknessProperty, thicknessAnim.Clone());

        // Discrete key frames jump instead of blending. The stroke is the brighter cyan only from
        // 2.12 s to 2.30 s of each 5 s cycle, during the shrink back, and the base teal otherwise.
        var colorAnim = new ColorAnimationUsingKeyFrames
        {
            RepeatBehavior = RepeatBehavior.Forever
        };
        colorAnim.KeyFrames.Add(new DiscreteColorKeyFrame(Color.FromRgb(18, 201, 211), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
        colorAnim.KeyFrames.Add(new DiscreteColorKeyFrame(Color.FromRgb(18, 201, 211), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.0))));
        colorAnim.KeyFrames.Add(new DiscreteColorKeyFrame(Color.FromRgb(95, 255, 255), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.12))));
        colorAnim.KeyFrames.Add(new DiscreteColorKeyFrame(Color.FromRgb(18, 201, 211), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(2.30))));
        colorAnim.KeyFrames.Add(new DiscreteColorKeyFrame(Color.FromRgb(18, 201, 211), KeyTime.FromTimeSpan(TimeSpan.FromSeconds(5.0))));
        
        strokeBrush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnim);

        // The days line trims with an ellipsis instead of wrapping, so it always stays on one
        // line.
        _daysText = new TextBlock
        {
            Margin = new Thickness(0, 4, 0, 0),
            FontSize = 12.5,
            Foreground = new SolidColorBrush(Color.FromRgb(200, 200, 200)),
            TextTrimming = TextTrimming.CharacterEllipsis
        };

        // The message wraps, and its fixed 18 px line height spaces the English and Spanish
        // paragraphs evenly.
        _messageText = new TextBlock
        {
            FontSize = 13.25,
            Foreground = new SolidColorBrush(Color.FromRgb(235, 235, 235)),
            TextWrapping = TextWrapping.Wrap,
            LineHeight = 18
        };

        // The 12,10 padding set here is replaced with 12,25 the first time SetContent runs.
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

        // Bright red brushes for the idle restart button, and a darker, muted red pair that the
        // hover trigger swaps in.
        var restartBgRed = new SolidColorBrush(Color.FromRgb(232, 31, 31));
        var restartBorderRed = new SolidColorBrush(Color.FromRgb(255, 51, 51));
        var restartHoverBg = new SolidColorBrush(Color.FromRgb(200, 58, 58));
        var restartHoverBorder = new SolidColorBrush(Color.FromRgb(226, 85, 85));

        // The button starts collapsed, taking no space in the stack until SetContent shows it for
        // the strong warning tier.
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
            VerticalContentAlignment = System.Windows.VerticalAlignment.Center
        };

        // This template draws a square-cornered Border named "border". Its background, border
        // brush and thickness are bound to the button's own properties, so the brushes assigned to
        // the button below appear through the template.
        var restartTemplate = new ControlTemplate(typeof(Button));
        var borderFactory = new FrameworkElementFactory(typeof(Border));
        borderFactory.Name = "border";
        borderFactory.SetValue(Border.CornerRadiusProperty, new CornerRadius(0));
        borderFactory.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
        borderFactory.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Control.BorderBrushProperty));
        borderFactory.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Control.BorderThicknessProperty));
        
        var cpFactoryRestart = new FrameworkElementFactory(typeof(ContentPresenter));
        cpFactoryRestart.SetValue(ContentPresenter.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center);
        cpFactoryRestart.SetValue(ContentPresenter.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
        borderFactory.AppendChild(cpFactoryRestart);
        restartTemplate.VisualTree = borderFactory;

        // While the pointer is over the button, the trigger replaces the border's background and
        // border brush with the hover pair, addressing the border by name.
        var restartTrigger = new Trigger { Property = UIElement.IsMouseOverProperty, Value = true };
        restartTrigger.Setters.Add(new Setter(Control.BackgroundProperty, restartHoverBg, "border"));
        restartTrigger.Setters.Add(new Setter(Control.BorderBrushProperty, restartHoverBorder, "border"));
        restartTemplate.Triggers.Add(restartTrigger);

        _restartButton.Template = restartTemplate;
        _restartButton.Background = restartBgRed;
        _restartButton.BorderBrush = restartBorderRed;
        _restartButton.BorderThickness = new Thickness(1);
        // A click only opens the confirmation; nothing restarts until the user answers Yes.
        _restartButton.Click += (_, __) => ConfirmAndRestart();

        // Stack order, top to bottom: header, days line, message box, restart button.
        stack.Children.Add(headerGrid);
        stack.Children.Add(_daysText);
        stack.Children.Add(_messageBox);
        stack.Children.Add(_restartButton);

        content.Child = stack;
        root.Children.Add(content);

        card.Child = root;
        // The window content is the shadow border. The card nests inside it, and the root grid
        // inside the card.
        Content = shadow;
        shadow.Child = card;
    }

    /// <summary>
    /// Fills the card for one tier and day count. It can be called again on the same window because
    /// every value it touches is overwritten. Days are inserted as given with no checks, so 0 or a
    /// negative number appears verbatim, and 1 reads "1 days".
    /// </summary>
    public void SetContent(AlertTier tier, int days)
    {
        _daysText.Text = $"{days} days";
        // Tier1Warning and Tier2StrongWarning get an English then a Spanish reminder, the second
        // one asking for a restart today. Any other tier falls through to a plain uptime statement
        // in both languages.
        _messageText.Text = tier switch
        {
            AlertTier.Tier1Warning =>
                $"Your PC has been running for {days} days, please restart.\n\n" +
                $"Tu pc lleva encendido {days} días, por favor reinícialo.",
            AlertTier.Tier2StrongWarning =>
                $"Your PC has been running for {days} days. Please restart today.\n\n" +
                $"Tu PC lleva encendido {days} días. Por favor reinícialo hoy.",
            _ =>
                $"Uptime: {days} days.\n\n" +
                $"Tiempo sin reiniciar: {days} días."
        };

        // Replaces the constructor's 12,10 padding with more vertical room around the message.
        _messageBox.Padding = new Thickness(12, 25, 12, 25);
        _accentBar.Fill = new SolidColorBrush(Color.FromRgb(18, 121, 131));
        // Only the strong warning tier shows the restart button. Any other tier collapses it
        // again, so a reused window hides it after a lower tier.
        _restartButton.Visibility = tier == AlertTier.Tier2StrongWarning ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Asks for confirmation in a modal Yes/No box. On Yes it starts an immediate system restart,
    /// then closes this window.
    /// </summary>
    private void ConfirmAndRestart()
    {
        var result = MessageBox.Show(
            "Do you want to reboot your computer now?\n" +
            "¿Quieres reiniciar tu ordenador ahora?",
            "RENBENEX Pulse",
            MessageBoxButton.YesNo,
            MessageBoxImage.Warning);

        // Any answer other than Yes returns here and leaves the reminder open.
        if (result != MessageBoxResult.Yes)
        {
            return;
        }

        // An exception from starting the process is caught and discarded, so no error is shown and
        // execution still reaches Close.
        try
        {
            // Runs the Windows shutdown command with /r (restart) and /t 0 (no delay), started
            // directly without the shell and with no console window.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = "shutdown",
                Arguments = "/r /t 0",
                UseShellExecute = false,
                CreateNoWindow = true
            });
        }
        catch
        {
        }

        // Runs whether or not the restart command was started.
        Close();
    }

    /// <summary>
    /// Easing that returns the normalized time unchanged, giving the marquee translations a
    /// constant speed.
    /// </summary>
    private sealed class LinearInterpolationEase : IEasingFunction
    {
        public double Ease(double normalizedTime) => normalizedTime;
    }
}
