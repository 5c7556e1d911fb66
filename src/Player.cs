/*
 * Holds the player's block, which sits near the bottom of the screen and jumps to whichever of the
 * ten columns matches the number key held down. Position and size are static, so FallObjects can
 * read them through the static properties for collision without holding a reference to this
 * component. Initialize runs again on every restart and puts the block back in the starting
 * column.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GDCGame
{
    class Player : DrawableGameComponent
    {
        Game1 game;
        Texture2D texture;
        static Vector2 position;
        static Vector2 size;

        public static Vector2 Position { get { return position; } }
        public static Vector2 Size { get { return size; } }
        public Player(Game1 game) : base(game)
        {
            this.game = game;
        }

        public override void Initialize()
        {
            var screenWidth = game.GraphicsDevice.PresentationParameters.BackBufferWidth;
            var width = 0.1f * game.GraphicsDevice.PresentationParameters.BackBufferWidth;
            size = new Vector2(width, width);
            // Starts in the centre of column 6, with its bottom edge on the bottom of the back
            // buffer: at 640 by 480 that is (352, 448).
            position = new Vector2(screenWidth * 0.5f + 0.05f * screenWidth, game.GraphicsDevice.PresentationParameters.BackBufferHeight - 0.05f * screenWidth);
            base.Initialize();
        }

        protected override void LoadContent()
        {
            texture = game.Content.Load<Texture2D>("blank");
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            var w = game.GraphicsDevice.PresentationParameters.BackBufferWidth;
            var state = Keyboard.GetState();
            // Key n moves the block to the centre of column n, at n minus 1 tenths of the width
            // plus half a column, with 0 standing for column 10. In this else-if chain only the
            // first held key in this order counts, and with no key held the block stays put.
            if(state.IsKeyDown(Keys.D1))
            {
                position.X = 0.05f * w;
            }
            else if (state.IsKeyDown(Keys.D2))
            {
                position.X = w * 0.1f + 0.05f * w;
            }
            else if (state.IsKeyDown(Keys.D3))
            {
                position.X = w * 0.2f + 0.05f * w;
            }
            else if (state.IsKeyDown(Keys.D4))
            {
                position.X = w * 0.3f + 0.05f * w;
            }
            else if (state.IsKeyDown(Keys.D5))
            {
                position.X = w * 0.4f + 0.05f * w;
            }
            else if (state.IsKeyDown(Keys.D6))
            {
                position.X = w * 0.5f + 0.05f * w;
            }
            else if (state.IsKeyDown(Keys.D7))
            {
                position.X = w * 0.6f + 0.05f * w;
            }
            else if (state.IsKeyDown(Keys.D8))
            {
                position.X = w * 0.7f + 0.05f * w;
            }
            else if (state.IsKeyDown(Keys.D9))
            {
                position.X = w * 0.8f + 0.05f * w;
            }
            else if (state.IsKeyDown(Keys.D0))
            {
                position.X = w * 0.9f + 0.05f * w;
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Position is the block's centre, so the rectangle is shifted back by half the size.
            var rect = new Rectangle((int)(position.X - 0.5f * size.X), (int)(position.Y - 0.5f * size.Y), (int)size.X, (int)size.Y);
            game.SpriteBatch.Draw(texture, rect, Color.White);
            base.Draw(gameTime);
        }
    }
}
