// Stand-in for FFImageLoading's core (ImageService, Configuration, ITransformation, CacheType):
// the image service keeps the configuration the app gives it.
using FFImageLoading.Config;

namespace FFImageLoading
{
    public interface IImageService
    {
        Configuration Config { get; }

        void Initialize(Configuration configuration);
    }

    public class ImageService : IImageService
    {
        private ImageService()
        {
        }

        public static IImageService Instance { get; } = new ImageService();

        public Configuration Config { get; private set; } = new Configuration();

        public void Initialize(Configuration configuration)
        {
            Config = configuration;
        }
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        public bool ExecuteCallbacksOnUIThread { get; set; }
    }
}

namespace FFImageLoading.Work
{
    /// <summary>
    /// An image transformation; the stand-in views only carry them (nothing is drawn).
    /// </summary>
    public interface ITransformation
    {
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory
    }
}
