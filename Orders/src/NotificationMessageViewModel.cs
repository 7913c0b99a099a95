/*
 * Holds the bindable state of one notification message: identifier, text, position index, type,
 * and the closed and collapse flags. Every setter goes through Prism's SetProperty, which raises
 * PropertyChanged only when the new value differs, so bound views refresh only on real changes.
 * The constructor sets identity and content, while Closed and Collapse start false and can only be
 * changed afterwards through their setters.
 */
using Prism.Events;
using Prism.Mvvm;

namespace Orders
{
    public class NotificationMessageViewModel : BindableBase
    {
        private string _message;
        private int _index;
        private NotificationType _type;
        private bool _closed;
        private bool _collapse;
        private int _id;

        public NotificationMessageViewModel(IEventAggregator eventAggregator, int id, string message, int index, NotificationType type)
        {
            EventAggregator = eventAggregator;

            Id = id;

            Message = message;
            Index = index;
            Type = type;
        }

        public IEventAggregator EventAggregator { get; }


        public int Id
        {
            get => _id;
            set { SetProperty(ref _id, value); }
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        /// <summary>
        /// Index is a separate value from Id, supplied by the creator; changing one never alters
        /// the other.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set { SetProperty(ref _index, value); }
        }

        public NotificationType Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }

        public bool Closed
        {
            get { return _closed; }
            set { SetProperty(ref _closed, value); }
        }

        public bool Collapse
        {
            get { return _collapse; }
            set { SetProperty(ref _collapse, value); }
        }
    }
}
