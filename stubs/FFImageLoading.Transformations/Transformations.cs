// Stand-in for FFImageLoading.Transformations: the transformations the app names, holding their
// settings. Nothing is drawn here, so they change no pixels.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class GrayscaleTransformation : ITransformation
    {
    }

    public class TintTransformation : ITransformation
    {
        public string HexColor { get; set; }

        public bool EnableSolidColor { get; set; }
    }
}
