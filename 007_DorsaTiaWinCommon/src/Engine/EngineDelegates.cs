namespace DorsaTia.Win.Common.Engine
{
    public delegate void KeyboardHookEventHandler(object sender, KeyboardHookEventArgs e);

    public delegate void HotkeyHandler(int hotkeyId);
}
