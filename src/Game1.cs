using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace GDCGame
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        const string loseString = "YOU LOSE!!!11!!!";
        /// <summary>
        /// Measured once in LoadContent so Draw can center the text on screen by using half its
        /// size as the origin.
        /// </summary>
        Vector2 loseStringSize;
        GraphicsDeviceManager graphics;
        SpriteFont sf;
        Random random;
        FallObjects fo;
        static SpriteBatch spriteBatch;

        float elapsedTime;

        public Random Random { get { return random; } }
        public SpriteBatch SpriteBatch { get { return spriteBatch; } }

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            random = new Random();
            // Components update and draw in the order added, so lanes are drawn first, then
            // blocks, then the player on top.
            Components.Add(new Background(this));
            fo = new FallObjects(this);
            Components.Add(fo);
            Components.Add(new Player(this));
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // A 640x480 back buffer makes a lane 64 px wide; every component sizes lanes and
            // blocks from this width.
            graphics.PreferredBackBufferWidth = 640;
            graphics.PreferredBackBufferHeight = 480;
            graphics.ApplyChanges();

            base.Initialize();
            // base.Initialize already runs FallObjects.Initialize, which calls Reset, so this
            // second Reset draws fresh random positions again.
            fo.Reset();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures. Each restart reruns
            // this through Initialize, so the old one is released first.
            if (spriteBatch != null)
                spriteBatch.Dispose();
            spriteBatch = new SpriteBatch(GraphicsDevice);
            sf = Content.Load<SpriteFont>("fps");
            loseStringSize = sf.MeasureString(loseString);
            // LoadContent can run again when the device is recreated; checking the state keeps the
            // looping song from restarting.
            if (MediaPlayer.State == MediaState.Stopped)
            {
                MediaPlayer.Play(Content.Load<Song>("Courtesy"));
                MediaPlayer.IsRepeating = true;
            }
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                this.Exit();

            // While the loss screen shows, count real seconds; after just over one second clear
            // the flag and rerun Initialize, which resets blocks and puts the player back in the
            // middle lane.
            if (FallObjects.isGameOver)
            {
                elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (elapsedTime > 1)
                {
                    elapsedTime = 0;
                    FallObjects.isGameOver = false;
                    // Calling Initialize again also reapplies the back buffer size and
                    // reinitializes every component.
                    Initialize();
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The clear color is rerolled every frame, so the background flickers in random red
            // and blue tones.
            GraphicsDevice.Clear(new Color((float)Random.NextDouble(),0,(float)Random.NextDouble()));

            spriteBatch.Begin();
            // Components draw inside this Begin/End pair through the shared static SpriteBatch;
            // they never call Begin themselves.
            base.Draw(gameTime);
            if (FallObjects.isGameOver)
            {
                // The overlay is drawn after the components so it hides the whole field.
                spriteBatch.Draw(Content.Load<Texture2D>("blank"), new Rectangle(0,0,GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight), Color.Black);
                spriteBatch.DrawString(sf, loseString, 0.5f * new Vector2(GraphicsDevice.PresentationParameters.BackBufferWidth, GraphicsDevice.PresentationParameters.BackBufferHeight), Color.White, 0, 0.5f * loseStringSize, 1f, SpriteEffects.None, 1);
            }
            spriteBatch.End();
        }
    }
}
