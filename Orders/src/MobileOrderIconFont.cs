namespace Orders
{
    /// <summary>
    /// These are const fields, so each value is copied into any calling assembly at compile time. A
    /// changed code takes effect in another assembly only after that assembly is rebuilt.
    /// </summary>
    public static class MobileOrderIconFont
    {
        public const string Add = "\ue900";

        public const string AddCircle = "\ue901";

        public const string Alarm = "\ue902";

        public const string AlertCircle = "\ue903";

        public const string AlertSpam = "\ue904";

        public const string AlertTriangle = "\ue905";

        public const string ArrowDown = "\ue906";

        public const string ArrowDownCircle = "\ue907";

        public const string ArrowLeft = "\ue908";

        public const string ArrowLeftCircle = "\ue909";

        public const string ArrowRight = "\ue90a";

        public const string ArrowRightCircle = "\ue90b";

        public const string ArrowUp = "\ue90c";

        public const string ArrowUpCircle = "\ue90d";

        public const string Bag = "\ue90e";

        public const string Bell = "\ue90f";

        public const string Bike = "\ue910";

        public const string Bin = "\ue911";

        public const string Bolt = "\ue912";

        public const string Book = "\ue913";

        public const string Bookmark = "\ue914";

        public const string BookOpened = "\ue915";

        public const string Calendar = "\ue916";

        public const string CalendarEvent = "\ue917";

        public const string Camera = "\ue918";

        public const string CancelCircle = "\ue919";

        public const string Car = "\ue91a";

        public const string CarAlt = "\ue91b";

        public const string Cart = "\ue91c";

        public const string ChatRound = "\ue91d";

        public const string ChatSquare = "\ue91e";

        public const string Check = "\ue91f";

        public const string CheckCircle = "\ue920";

        public const string CheckSquare = "\ue921";

        public const string ChevronDown = "\ue922";

        public const string ChevronLeft = "\ue923";

        public const string ChevronRight = "\ue924";

        public const string ChevronUp = "\ue925";

        public const string Circle = "\ue926";

        public const string Clip = "\ue927";

        public const string Clipboard = "\ue928";

        public const string Close = "\ue929";

        public const string Coffee = "\ue92a";

        public const string ContactBook = "\ue92b";

        public const string ControlCenter = "\ue92c";

        public const string Controls = "\ue92d";

        public const string ControlsAlt = "\ue92e";

        public const string ControlsVerticalAlt = "\ue92f";

        public const string CreditCard = "\ue930";

        public const string Delete = "\ue931";

        public const string Diamond = "\ue932";

        public const string Disable = "\ue933";

        /// <summary>
        /// The identifier is spelled Dolar, and callers must use that exact name.
        /// </summary>
        public const string Dolar = "\ue934";

        public const string Download = "\ue935";

        public const string Edit = "\ue936";

        public const string Entrance = "\ue937";

        public const string Exit = "\ue938";

        public const string EyeOff = "\ue98d";

        public const string Eye = "\ue98e";

        public const string FaceDisappointed = "\ue988";

        public const string FaceHappy = "\ue989";

        public const string FaceNeutral = "\ue98a";

        public const string FaceSad = "\ue98b";

        public const string FaceSmiling = "\ue98c";

        public const string Favourite = "\ue939";

        public const string Film = "\ue93a";

        public const string Flag = "\ue93b";

        public const string Folder = "\ue93c";

        public const string Gift = "\ue97f";

        public const string Globe = "\ue93d";

        public const string HelpCircle = "\ue93e";

        public const string History = "\ue93f";

        public const string Home = "\ue940";

        public const string HomeAlt = "\ue941";

        public const string Horn = "\ue942";

        public const string Hourglass = "\ue943";

        public const string Image = "\ue944";

        public const string InfoCircle = "\ue945";

        public const string Layers = "\ue946";

        public const string Lightbulb = "\ue947";

        public const string List = "\ue948";

        public const string Location = "\ue949";

        public const string Lock = "\ue94a";

        public const string LockOpen = "\ue94b";

        public const string Map = "\ue94c";

        public const string Menu = "\ue94d";

        public const string Message = "\ue94e";

        public const string MessageAlt = "\ue94f";

        public const string Microphone = "\ue950";

        public const string Minus = "\ue951";

        public const string MinusCircle = "\ue952";

        public const string MinusSquare = "\ue953";

        public const string More = "\ue954";

        public const string MoreVertical = "\ue955";

        public const string New = "\ue956";

        public const string People = "\ue957";

        public const string Person = "\ue958";

        public const string PersonAdd = "\ue959";

        public const string PersonCircle = "\ue95a";

        public const string Phone = "\ue95b";

        public const string Pizza = "\ue95c";

        public const string Qr = "\ue95d";

        public const string RadioButton = "\ue95e";

        public const string RadioButtonSelected = "\ue95f";

        public const string RadioSignal = "\ue960";

        public const string Refresh = "\ue961";

        public const string Restaurant = "\ue962";

        public const string Search = "\ue963";

        public const string Send = "\ue964";

        public const string Settings = "\ue965";

        public const string Share = "\ue966";

        public const string ShareAlt = "\ue967";

        public const string Shield = "\ue968";

        public const string Signal = "\ue969";

        public const string Star = "\ue96a";

        public const string StarHalf = "\ue97e";

        public const string StarFill = "\ue97d";

        public const string Stopwatch = "\ue96b";

        public const string Suitcase = "\ue96c";

        public const string SuitcaseAlt = "\ue96d";

        public const string Support = "\ue96e";

        public const string SwapHorizontal = "\ue96f";

        public const string SwapVertical = "\ue970";

        public const string SwitchOff = "\ue971";

        public const string SwitchOn = "\ue972";

        public const string Tag = "\ue973";

        public const string TagAlt = "\ue974";

        public const string Time = "\ue975";

        public const string Timer = "\ue976";

        public const string Tool = "\ue977";

        public const string TrashCan = "\ue987";

        public const string Upload = "\ue978";

        public const string Wifi = "\ue979";

        public const string Wine = "\ue97a";

        public const string ZoomIn = "\ue97b";

        public const string ZoomOut = "\ue97c";
    }
}
