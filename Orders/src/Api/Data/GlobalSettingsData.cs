/*
 * Settings the app reads from the server: which order types to show, switches for notifications,
 * SMS, birthday prompts and ratings, the latest version and store link per platform, and the
 * notices grouped by page. MessageData is the only type with behavior. Setting Closed raises
 * PropertyChanged, so a view bound to a notice can react as soon as it is dismissed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Orders.Api.Data
{
    public class GlobalSettingsData
    {
        public bool DisplayDelivery { get; set; }
        public bool DisplayDineIn { get; set; }
        public bool DisplayPickup { get; set; }
        public bool EnableNotifications { get; set; }
        public bool EnableSmsServices { get; set; }
        public bool PromptForBirthday { get; set; }
        public bool SatisfactionRating { get; set; }
        public int SatisfactionRatingMode { get; set; }
        public bool UseMobileGPSForDelivery { get; set; }
        /// <summary>
        /// These flags are nullable, so an absent flag can be told apart from an explicit false.
        /// </summary>
        public bool? AndroidUpdateRequired { get; set; }
        public bool? IOSUpdateRequired { get; set; }
        /// <summary>
        /// Versions are kept as plain text and are not parsed into a version type here.
        /// </summary>
        public string AndroidLatestVersion { get; set; }
        public string IOSLatestVersion { get; set; }
        public string AndroidAppUrl { get; set; }
        public string IOSAppUrl { get; set; }
        public List<PageMessageData> OnlineOrderPages { get; set; }
    }

    /// <summary>
    /// The notices of one page (Id is the page, 1 = all pages).
    /// </summary>
    public class PageMessageData
    {
        public int Id { get; set; }
        public List<MessageData> Messages { get; set; }
    }

    /// <summary>
    /// A notice. Closed raises PropertyChanged, so a notice closed on its page hides at once.
    /// </summary>
    public class MessageData : INotifyPropertyChanged
    {
        /// <summary>
        /// A backing field, so that the Closed setter can raise PropertyChanged after storing the
        /// value.
        /// </summary>
        private bool _closed;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Type { get; set; }
        public string LocationGuid { get; set; }
        public string BannerMedium { get; set; }
        public string BannerVertical { get; set; }
        public bool Sticky { get; set; }
        public bool Closed
        {
            get => _closed;
            set
            {
                _closed = value;
                // The event is raised on every set, even when the value does not change, and it
                // names the property "Closed".
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Closed)));
            }
        }
        public DateTime? ExpirationDate { get; set; }
        /// <summary>
        /// HasText is true only for non-empty Text, so a notice with just a title gives false; no
        /// change event is raised for it.
        /// </summary>
        public bool HasText => !string.IsNullOrEmpty(Text);
    }
}
