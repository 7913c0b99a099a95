// Host stand-in: the device services that the Android head would register through Prism's
// IPlatformInitializer, done for the headless phone (no wallet, no keyboard, no store).
using System;
using System.Threading.Tasks;
using Orders.Services;
using Orders.ViewModels;
using Prism;
using Prism.Ioc;
using QRCoder;
using Xamarin.Forms;

namespace Orders.Host
{
    public class PlatformInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The app takes some through the container and some through DependencyService.
            Register<IDeviceServices>(containerRegistry, new DeviceServices());
            Register<IKeyboardServices>(containerRegistry, new KeyboardServices());
            Register<IQRServices>(containerRegistry, new QRServices());
            Register<IStoreReviewServices>(containerRegistry, new StoreReviewServices());
            Register<INotificationServices>(containerRegistry, new NotificationServices());
            Register<IMobilePaymentService>(containerRegistry, new MobilePaymentService());
            Register<IFirebaseAnalyticsService>(containerRegistry, new FirebaseAnalyticsService());
        }

        private static void Register<T>(IContainerRegistry containerRegistry, T service) where T : class
        {
            containerRegistry.RegisterInstance(service);
            DependencyService.RegisterSingleton(service);
        }
    }

    public class DeviceServices : IDeviceServices
    {
        public string GetDeviceId() => "host-" + Environment.MachineName.ToLowerInvariant();
    }

    // The headless phone has no on-screen keyboard, so its height never changes.
    public class KeyboardServices : IKeyboardServices
    {
        public event EventHandler<double> KeyboardHeightChanged
        {
            add { }
            remove { }
        }
    }

    public class QRServices : IQRServices
    {
        /// <summary>
        /// The height argument is ignored and the PNG stays square. Width divided by the module
        /// count gives the pixels per module, at least 1: for example, Width 200 with 25 modules
        /// gives 8, and any Width below the module count gives 1.
        /// </summary>
        public IQRImage GenerateQR(string text, int width, int height) => new QRImage { Text = text, Width = width };

        private class QRImage : IQRImage
        {
            public string Text;
            public int Width;

            public byte[] EncodeToPng()
            {
                using (var data = new QRCodeGenerator().CreateQrCode(Text, QRCodeGenerator.ECCLevel.M))
                {
                    return new PngByteQRCode(data).GetGraphic(Math.Max(1, Width / data.ModuleMatrix.Count));
                }
            }
        }
    }

    public class StoreReviewServices : IStoreReviewServices
    {
        public Task RequestReview(bool testMode)
        {
            HeadlessPlatform.Messages.Enqueue("the store asks for a review" + (testMode ? " (test mode)" : ""));
            return Task.CompletedTask;
        }
    }

    /// <summary>The system's permission prompt: asked once, shown as a dialog on the screen.</summary>
    public class NotificationServices : INotificationServices
    {
        private NotificationStatus _status;

        public Task<NotificationStatus> RegisteredForNotifications() => Task.FromResult(_status);

        public Task<bool> RequestAuthorizationForNotifications()
        {
            if (_status != NotificationStatus.NotDetermined)
            {
                return Task.FromResult(_status == NotificationStatus.Authorized);
            }
            var answer = new TaskCompletionSource<bool>();
            var dialog = new Dialog { Title = "Allow Orders to send you notifications?" };
            dialog.Buttons.AddRange(new[] { "Allow", "Don't allow" });
            dialog.Answer = i =>
            {
                _status = i == 0 ? NotificationStatus.Authorized : NotificationStatus.Denied;
                answer.SetResult(i == 0);
            };
            dialog.Cancel = () => answer.SetResult(false);
            HeadlessPlatform.Invoke(() => HeadlessPlatform.Dialogs.Add(dialog));
            return answer.Task;
        }
    }

    // No Apple or Google wallet on this device: every payment comes back unpaid.
    public class MobilePaymentService : IMobilePaymentService
    {
        public Task<MobilePaymentData> ProcessMobilePayment(string divisionName, decimal amount) =>
            Task.FromResult(new MobilePaymentData
            {
                Result = MobilePaymentResult.Error,
                Message = "No mobile wallet is set up on this device.",
                Amount = amount
            });
    }

    public class FirebaseAnalyticsService : IFirebaseAnalyticsService
    {
    }
}
