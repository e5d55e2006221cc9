namespace MobileTicket.Forms.Services
{
    /// <summary>
    /// Screen brightness, raised while a barcode is shown.
    /// </summary>
    public interface IBrightnessService
    {
        void SetBrightness(float brightness);

        void ResetBrightness();
    }
}
