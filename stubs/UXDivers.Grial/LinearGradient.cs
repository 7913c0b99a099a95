// Stand-in for UXDivers.Grial's LinearGradient and GradientColor: gradient resources that
// Effects.BackgroundGradient takes.
using System.Collections.Generic;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    public class LinearGradient
    {
        public double Angle { get; set; }

        public IList<GradientColor> Colors { get; } = new List<GradientColor>();
    }

    public class GradientColor
    {
        public Color Color { get; set; }

        public double Position { get; set; }

        public double Opacity { get; set; } = 1;
    }
}
