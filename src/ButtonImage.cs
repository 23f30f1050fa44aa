/*
 * Holds a screen position and three images for the down, normal and up states, storing exactly the
 * values passed to its constructor.
 */
using System.Drawing;

namespace Briberen
{
    class ButtonImage
    {
        public int X;
        public int Y;

        public Image Down;
        public Image Normal;
        public Image Up;

        public ButtonImage(int X, int Y, Image Down, Image Normal, Image Up)
        {
            this.X = X;
            this.Y = Y;
            this.Down = Down;
            this.Normal = Normal;
            this.Up = Up;
        }
    }
}
