/*
 * Runs the falling blocks. Each block has a position and a velocity kept at the same index in two
 * parallel lists, and both lists must stay the same length. Each frame every block moves, respawns
 * at the top once it drops below the screen, and sets the shared static game-over flag if it
 * reaches the player position read from Player.Position. A new block joins every two seconds.
 * While the flag is set, Update does nothing, so the blocks freeze until Game1 clears the flag and
 * reinitializes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GDCGame
{
    class FallObjects : DrawableGameComponent
    {
        /// <summary>
        /// Static so Game1 can read it to draw the lose screen and clear it when it restarts.
        /// </summary>
        public static bool isGameOver = false;
        Game1 game;
        Texture2D texture;
        List<Vector2> positions;
        Vector2 size;
        /// <summary>
        /// X is zero, so every block falls straight down.
        /// </summary>
        Vector2 MAX_VELOCITY = new Vector2(0, 2000);
        List<Vector2> velocities;
        float elapsedTime;

        public FallObjects(Game1 game1) : base(game1)
        {
            game = game1;
        }

        public override void Initialize()
        {
            isGameOver = false;
            float width = 0.1f * game.GraphicsDevice.PresentationParameters.BackBufferWidth;
            size = new Vector2(width, width);
            Reset();
            base.Initialize();
        }

        public void Reset()
        {
            elapsedTime = 0;
            positions = new List<Vector2>();
            velocities = new List<Vector2>();
            positions.Add(GetPosition());
            velocities.Add(GetVelocity());
            for (int x = 0; x < positions.Count; x++)
            {
                positions[x] = GetPosition();
                velocities[x] = GetVelocity();
            }
        }

        protected override void LoadContent()
        {
            texture = game.Content.Load<Texture2D>("blank");
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (isGameOver)
                return;
            var width = game.GraphicsDevice.PresentationParameters.BackBufferWidth;
            var playerPosition = Player.Position;
            for (int x = 0; x < positions.Count; x++)
            {
                positions[x] += (float)gameTime.ElapsedGameTime.TotalSeconds * velocities[x];
                if (positions[x].Y > game.GraphicsDevice.PresentationParameters.BackBufferHeight)
                {
                    positions[x] = GetPosition();
                    velocities[x] = GetVelocity();
                }
                // Horizontally the centres must be within 10 pixels of each other, which in
                // practice means the same column, since column centres are a tenth of the width
                // apart. Vertically the block's lower edge must pass the player's upper edge: at a
                // width of 640 with the player at 448, that means a block centre below 384.
                if(playerPosition.X + 10 > positions[x].X && playerPosition.X < positions[x].X + 10 && positions[x].Y + 0.05f *  width > playerPosition.Y - 0.05f * width)
                {
                    isGameOver = true;
                }
            }
            elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (elapsedTime > 2)
            {
                elapsedTime = 0;
                positions.Add(GetPosition());
                velocities.Add(GetVelocity());
            }
            base.Update(gameTime);
        }

        Vector2 GetVelocity()
        {
            // Vertical speed ranges from 400 to 2400 pixels per second.
            return new Vector2(MAX_VELOCITY.X * (float)(2 * game.Random.NextDouble() - 0.5), MAX_VELOCITY.Y * (float)(game.Random.NextDouble()) + 400);
        }

        Vector2 GetPosition()
        {
            var width = game.GraphicsDevice.PresentationParameters.BackBufferWidth;
            return new Vector2(width * 0.1f * game.Random.Next(10) + 0.05f * width, 20);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = game.SpriteBatch;
            for (int x = 0; x < positions.Count; x++)
            {
                var rect = new Rectangle((int)(positions[x].X - 0.5f * size.X), (int)(positions[x].Y - 0.5f * size.Y), (int)size.X, (int)size.Y);
                // Red rises and green falls with speed: a speed of 1000 gives red and green of 0.5
                // each.
                Color color = new Color(velocities[x].Y / MAX_VELOCITY.Y, 1- velocities[x].Y / MAX_VELOCITY.Y, 0);
                spriteBatch.Draw(texture, rect, color);
            }
            base.Draw(gameTime);
        }
    }
}
