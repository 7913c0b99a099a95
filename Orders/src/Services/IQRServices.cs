namespace Orders.Services
{
    /// <summary>
    /// Implemented by the platform: draws a QR code of a text.
    /// </summary>
    public interface IQRServices
    {
        IQRImage GenerateQR(string text, int width, int height);
    }

    public interface IQRImage
    {
        byte[] EncodeToPng();
    }
}
