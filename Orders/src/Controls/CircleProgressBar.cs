/*
 * Draws a progress ring from two shapes stacked in one Grid: an Ellipse for the whole background
 * track, and a Path holding a single ArcSegment for the filled part. Every bindable property and
 * every size allocation goes to Draw. Draw rebuilds both shapes and their brushes from the current
 * values, so nothing is kept between calls. Draw returns early until the view has a positive size,
 * so values set before layout first show on the OnSizeAllocated call.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Orders
{
    /// <summary>
    /// A ring whose arc, drawn clockwise from the top, covers Progress (0 to 1) of the circle over
    /// the bar background; the arc shades from ProgressStartColor to ProgressEndColor.
    /// </summary>
    public class CircleProgressBar : ContentView
    {
        /// <summary>
        /// Each property registers OnDrawingChanged, so any change redraws at once through Draw.
        /// </summary>
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress),
            typeof(double), typeof(CircleProgressBar), 0d, propertyChanged: OnDrawingChanged);

        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public static readonly BindableProperty ProgressStartColorProperty = BindableProperty.Create(nameof(ProgressStartColor),
            typeof(Color), typeof(CircleProgressBar), Color.Black, propertyChanged: OnDrawingChanged);

        public Color ProgressStartColor
        {
            get { return (Color)GetValue(ProgressStartColorProperty); }
            set { SetValue(ProgressStartColorProperty, value); }
        }

        public static readonly BindableProperty ProgressEndColorProperty = BindableProperty.Create(nameof(ProgressEndColor),
            typeof(Color), typeof(CircleProgressBar), Color.Black, propertyChanged: OnDrawingChanged);

        public Color ProgressEndColor
        {
            get { return (Color)GetValue(ProgressEndColorProperty); }
            set { SetValue(ProgressEndColorProperty, value); }
        }

        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor),
            typeof(Color), typeof(CircleProgressBar), Color.LightGray, propertyChanged: OnDrawingChanged);

        public Color BarBackgroundColor
        {
            get { return (Color)GetValue(BarBackgroundColorProperty); }
            set { SetValue(BarBackgroundColorProperty, value); }
        }

        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth),
            typeof(double), typeof(CircleProgressBar), 10d, propertyChanged: OnDrawingChanged);

        public double StrokeWidth
        {
            get { return (double)GetValue(StrokeWidthProperty); }
            set { SetValue(StrokeWidthProperty, value); }
        }

        /// <summary>
        /// Centering keeps the square track in the middle when the view is wider or taller than it.
        /// </summary>
        private readonly Ellipse _bar = new Ellipse { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        private readonly Path _arc = new Path { StrokeLineCap = PenLineCap.Round };

        public CircleProgressBar()
        {
            // Grid children share one cell and later children paint on top, so the arc lies over
            // the track.
            Content = new Grid { Children = { _bar, _arc } };
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // A redraw is needed here because the radius and center come from the new Width and
            // Height.
            Draw();
        }

        private static void OnDrawingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CircleProgressBar)bindable).Draw();
        }

        private void Draw()
        {
            // The smaller side is used so that the circle fits in both directions.
            var size = Math.Min(Width, Height);
            // Width and Height are -1 before the first layout, so nothing is drawn until a real
            // size is known.
            if (size <= 0)
            {
                return;
            }

            _bar.WidthRequest = _bar.HeightRequest = size;
            _bar.Stroke = new SolidColorBrush(BarBackgroundColor);
            _bar.StrokeThickness = StrokeWidth;

            // A full turn cannot be one arc (its ends would meet), so it stops just short.
            var angle = Math.Min(Math.Max(Progress, 0), 0.9999) * 2 * Math.PI;
            // The radius is measured to the middle of the stroke, so taking off a whole
            // StrokeWidth leaves half a stroke inside each edge. For example, size 100 with stroke
            // 10 gives radius 45, and the outer edge lands at 50.
            var radius = (size - StrokeWidth) / 2;
            var center = new Point(Width / 2, Height / 2);
            var start = new Point(center.X, center.Y - radius);
            // Y grows downward, so subtracting the cosine moves up. Progress 0.25 gives an angle
            // of π/2, which puts the end at (center.X + radius, center.Y), the three o'clock
            // point.
            var end = new Point(center.X + radius * Math.Sin(angle), center.Y - radius * Math.Cos(angle));

            // Null data hides the arc when Progress is 0 or negative. The last ArcSegment argument
            // asks for the large arc once the sweep passes half a turn: Progress 0.75 gives 3π/2 >
            // π.
            _arc.Data = angle <= 0 ? null : new PathGeometry
            {
                Figures =
                {
                    new PathFigure
                    {
                        // The arc starts at the top of the circle, the twelve o'clock point.
                        StartPoint = start,
                        Segments = { new ArcSegment(end, new Size(radius, radius), 0, SweepDirection.Clockwise, angle > Math.PI) }
                    }
                }
            };
            _arc.StrokeThickness = StrokeWidth;
            // The points (0,0) and (1,1) are relative to the arc's bounds, so the colors blend
            // diagonally from top-left to bottom-right.
            _arc.Stroke = new LinearGradientBrush(new GradientStopCollection
            {
                new GradientStop(ProgressStartColor, 0),
                new GradientStop(ProgressEndColor, 1)
            }, new Point(0, 0), new Point(1, 1));
        }
    }
}
