/*
 * Plain snapshot of the four additional-information fields, written to StorageServices by
 * AdditionalInformation.SaveData and read back by its LoadData.
 */
namespace Orders.ViewModels
{
    public class AdditionalInformationData
    {
        public AdditionalInformationData(string driverInstructions, bool contactless, string contactPhone, string meetingPlace)
        {
            DriverInstructions = driverInstructions;
            Contactless = contactless;
            ContactPhone = contactPhone;
            MeetingPlace = meetingPlace;
        }

        public string DriverInstructions { get;  set; }
        public bool Contactless { get; set; }
        public string ContactPhone { get; set; }
        public string MeetingPlace { get; set; }
    }
}
