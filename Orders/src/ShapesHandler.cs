namespace Orders
{
    public static class ShapesHandler
    {
        /// <summary>
        /// The background image of the welcome, login and forgot-password screens.
        /// </summary>
        public static string GetWelcomeImage(bool isTablet) => isTablet ? "welcome_background_tablet.png" : "welcome_background.png";
    }
}
