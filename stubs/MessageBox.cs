// Stand-in for Windows Forms' MessageBox, which .NET on Linux does not have.
// Shows a real modal box through SDL2 (the library MonoGame already ships) and returns when OK is pressed.
using System.Runtime.InteropServices;

namespace System.Windows.Forms
{
    static class MessageBox
    {
        const uint SDL_MESSAGEBOX_INFORMATION = 0x40;

        [DllImport("libSDL2-2.0.so.0", CallingConvention = CallingConvention.Cdecl)]
        static extern int SDL_ShowSimpleMessageBox(uint flags, [MarshalAs(UnmanagedType.LPUTF8Str)] string title, [MarshalAs(UnmanagedType.LPUTF8Str)] string message, IntPtr window);

        public static void Show(string text, string caption)
        {
            SDL_ShowSimpleMessageBox(SDL_MESSAGEBOX_INFORMATION, caption, text, IntPtr.Zero);
        }
    }
}
