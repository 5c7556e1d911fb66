/*
 * Draws the lane grid behind the game: nine thin vertical bars split the back buffer into ten
 * equal columns, and each column gets its number-key label along the bottom edge, matching the
 * keys Player reads.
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
    class Background : DrawableGameComponent
    {
        Game1 game;
        Texture2D texture;
        SpriteFont sf;
        public Background(Game1 game) : base(game)
        {
            this.game = game;
        }

        protected override void LoadContent()
        {
            texture = Game.Content.Load<Texture2D>("blank");
            sf = Game.Content.Load<SpriteFont>("fps");
            base.LoadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            var width = Game.GraphicsDevice.PresentationParameters.BackBufferWidth;
            for(int x = 1; x < 10; x++)
            {
                // Bar x sits at x tenths of the width, 4 pixels wide and centred on that boundary;
                // at a width of 640, bar 3 spans 190 to 194. Its label goes half a column left, at
                // 160, the centre of column 3.
                game.SpriteBatch.Draw(texture, new Rectangle((int)(width * x * 0.1f - 2), 0, 4, Game.GraphicsDevice.PresentationParameters.BackBufferHeight), Color.White);
                game.SpriteBatch.DrawString(sf, x.ToString(), new Vector2(width * 0.1f * x - 0.05f * width, Game.GraphicsDevice.PresentationParameters.BackBufferHeight -20), Color.White);
            }
            game.SpriteBatch.DrawString(sf, "0", new Vector2(width - 0.05f * width, Game.GraphicsDevice.PresentationParameters.BackBufferHeight - 20), Color.White);
            base.Draw(gameTime);
        }
    }
}
