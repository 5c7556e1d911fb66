using System.Windows.Forms;

namespace GDCGame
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            MessageBox.Show("For more awesomeness check out Northwind Pixel Works (northwindpixel.example).\nBTW too lazy/no time to make nice shoutout.", "Annoying Message Box");
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
#endif
}
