using System.Windows.Forms;

namespace TelroVik.Utility.Helper
{
    public static class Keyboard
    {
        public enum VirtualKeyStates
        {
            VK_CONTROL = 0x11
        }

        /// <summary>
        /// True while the key is held. There is no user32 under Mono, so this reads Control.ModifierKeys.
        /// </summary>
        public static bool IsKeyPressed(VirtualKeyStates key)
        {
            return key == VirtualKeyStates.VK_CONTROL && (Control.ModifierKeys & Keys.Control) == Keys.Control;
        }
    }
}
