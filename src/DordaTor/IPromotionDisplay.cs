namespace DordaTor
{
    /// <summary>
    /// Shows a promotion and reports taps on it back to the <c>PromotionsManager</c>.
    /// </summary>
    public interface IPromotionDisplay
    {
        event System.Action<string> OnBtnClickedEvent;
        event System.Action<string> OnAdClosedDone;

        void Show(Promotion promotion, DeviceSpecs deviceSpecs);
    }
}
