/*
 * WPF easing function that returns its input unchanged, so animation progress stays constant.
 */
using System.Windows.Media.Animation;

namespace RENBENEX.Pulse.Services;

public class LinearInterpolationEase : IEasingFunction
{
    public double Ease(double normalizedTime) => normalizedTime;
}
