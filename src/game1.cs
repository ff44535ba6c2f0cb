using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MojaPierwszaGraXNA
{
    /// <summary>
    /// Główna klasa gry XNA (ogólnie nazywana klasą gry).
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        // urządzenie graficzne, czyli mówiąc w uproszczeniu karta graficzna
        GraphicsDeviceManager graphics;
        // używana do rysowania grafiki 2D
        SpriteBatch spriteBatch;

        /// <summary>
        /// View times projection, built once in LoadContent and combined with World at every
        /// Update.
        /// </summary>
        Matrix ViewProjection;

        /// <summary>
        /// The GraphicsDeviceManager is created in the constructor so the device exists before
        /// Initialize runs.
        /// </summary>
        public Game1()
        {
            // tytuł okna z grą
            Window.Title = "Modul 2. Oświetlenie: Laboratorium rozszerzone";

            // tworzenie obiektu zarządzającego urządzenia
            graphics = new GraphicsDeviceManager(this);
            // katalog, w którym będą siedziały wszystkie assety dla gry
            Content.RootDirectory = "Content";

        }

        /// <summary>
        /// Pozwala na dokonanie inicjalizacji wszystkiego co na grafę nie potrzebuje.
        /// </summary>
        protected override void Initialize()
        {
            // The shapes must exist before base.Initialize, which calls LoadContent and lets
            // Update and Draw start using sfera.
            scietyStozek = Kwadryka.StworzScietyStozek(graphics.GraphicsDevice, 0.75f, 0.5f, 1f, 100, Color.White);
            walec = Kwadryka.StworzWalec(graphics.GraphicsDevice, 0.5f, 1.0f, 1000, Color.White);
            stozek = Kwadryka.StworzStozek(graphics.GraphicsDevice, 0.75f, 1f, 100, Color.White);
            dysk = Kwadryka.StworzDysk(graphics.GraphicsDevice, 0.25f, 0.75f, 100, Color.White);
            kolo = Kwadryka.StworzKolo(graphics.GraphicsDevice, 1.0f, 100, Color.White);
            sfera = Kwadryka.StworzSfere(graphics.GraphicsDevice, 0.75f, 100, 100, Color.White);
            // With a variable time step Update runs once per frame, so the spin is scaled by
            // elapsed time while the Up/Down tilt is a fixed amount per frame.
            IsFixedTimeStep = false;
            base.Initialize();
        }

        // obiekt klasy Effect reprezentujący efekt wczytany w LoadContent
        private Effect efekt = null;
        // macierz świata
        private Matrix World = Matrix.Identity;
        private Kwadryka scietyStozek;
        private Kwadryka walec;
        private Kwadryka stozek;
        private Kwadryka dysk;
        private Kwadryka kolo;
        private Kwadryka sfera;
        // czy spacja była wciśnięta w poprzedniej klatce: pełny ekran przełącza tylko jej wciśnięcie
        private bool spacjaWcisnieta = false;

        /// <summary>
        /// LoadContent będzie wołane raz na początku gry - kiedy wszystkie niezbędne
        /// urządzenia już zostały zainicjalizowane. Używana do ładowania wszelkich
        /// zasobów i assetów.
        /// </summary>
        protected override void LoadContent()
        {
            // utworzenie obiektu służącego do rysowania czcionek i tekstur 2D

            spriteBatch = new SpriteBatch(GraphicsDevice);

            // Asset names are relative to Content.RootDirectory and carry no extension.
            efekt = Content.Load<Effect>("efekt");

            // Each name must match a parameter declared in the effect; an unknown name yields no
            // parameter and the call throws.
            efekt.Parameters["OswietleniePerPixel"].SetValue(true);
            efekt.Parameters["PozycjaZrodlaSwiatla"].SetValue(new Vector3(1.0f, 1, 1));
            efekt.Parameters["PolozenieKamery"].SetValue(new Vector3(0, 0, 1));
            efekt.Parameters["Ca"].SetValue(new Vector4(0.5f, 0.5f, 0.5f, 1));
            efekt.Parameters["Cd"].SetValue(new Vector4(0.75f, 0.75f, 0.75f, 1));
            efekt.Parameters["Cd"].SetValue(new Vector4(1, 1, 1, 1));
            //pozostałe parametry związane z konwersją układów współrzędnych
            World = Matrix.CreateRotationX(-MathHelper.PiOver2);
            // View is from (0, 0, 2) toward the origin. The orthographic box is 2 units tall and 2
            // × aspect wide, so world y spans −1..1 and pixels stay square; 800×600 gives a width
            // of about 2.67. The aspect ratio is read only once, here.
            ViewProjection = Matrix.CreateLookAt(new Vector3(0, 0, 2), new Vector3(0, 0, 0), new Vector3(0, 1, 0))
            * Matrix.CreateOrthographic(2 * graphics.GraphicsDevice.Viewport.AspectRatio, 2, 0, 100);
            // XNA multiplies row vectors, so World must come before ViewProjection. The −π/2 turn
            // about X set above points the shapes' +Z axis, the sphere's poles, along +Y.
            efekt.Parameters["WVP"].SetValue(World * ViewProjection);
            efekt.Parameters["World"].SetValue(World);
            // przypisanie pól teksturujących
            efekt.Parameters["Tekstura"].SetValue(Content.Load<Texture2D>("tekstura"));
            efekt.Parameters["MapaNormalnych"].SetValue(Content.Load<Texture2D>("mapa_normalnych"));
            efekt.Parameters["MapaRozblysku"].SetValue(Content.Load<Texture2D>("mapa_rozblysku"));
        }

        /// <summary>
        /// UnloadContent będzie zawołane raz na końcu gry - gdy wszelkie wcześniej wczytane
        /// zasoby będzie można uwolnić (jeżeli nie zrobi tego trzeba garbage collector).
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Pozwala na wykonanie wszelkiej logiki gry, takiej jak operowanie na świecie,
        /// sprawdzenie danych wejściowych, itp.
        /// </summary>
        /// <param name="gameTime">Obiekt zapewnia chwilowy czas zdarzeń gry.</param>
        protected override void Update(GameTime gameTime)
        {
            // sprawdzenie, czy wciśnięto jakieś klawisze
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed) Exit();

            if (Keyboard.GetState().IsKeyDown(Keys.Escape)) Exit();

            // sterowanie klawiaturą
            if (Keyboard.GetState().IsKeyDown(Keys.Space) && !spacjaWcisnieta) graphics.ToggleFullScreen();
            spacjaWcisnieta = Keyboard.GetState().IsKeyDown(Keys.Space);

            // Obrót kwadryki wokół osi x
            if (Keyboard.GetState().IsKeyDown(Keys.Up)) World *= Matrix.CreateRotationX(-0.01f);
            // World *= R appends R after the current transform, so tilt and spin turn about the
            // fixed world axes and build up across frames.
            if (Keyboard.GetState().IsKeyDown(Keys.Down)) World *= Matrix.CreateRotationX(0.01f);
            // odwzorowania rzutu i widoku, oba stałe
            World *= Matrix.CreateRotationY((float)(gameTime.ElapsedGameTime.Milliseconds / 3000.0));
            // The spin above adds Milliseconds/3000 rad, using only the whole-millisecond part: a
            // 16 ms frame adds about 0.0053 rad, so a full turn takes about 18.8 s. Both matrices
            // are re-sent every frame because World has just changed.
            efekt.Parameters["WVP"].SetValue(World * ViewProjection);
            efekt.Parameters["World"].SetValue(World);
            base.Update(gameTime);
        }

        /// <summary>
        /// Wołane gdy gra ma zostać narysowana.
        /// </summary>
        /// <param name="gameTime">Obiekt zapewnia chwilowy czas zdarzeń gry.</param>
        protected override void Draw(GameTime gameTime)
        {
            // pobranie referencji do obiektu urządzenia graficznego
            GraphicsDevice gd = graphics.GraphicsDevice;
            
            // wyczyszczenie bufora ekranu
            gd.Clear(Color.Black);

            // nie usuwamy żadnych tróżkątów
            gd.RasterizerState = RasterizerState.CullNone;
            // Po przełączeniu urządzenia do rysowania przy pomocy efektu, koniecznie musimy po prostu dalej 
            // normalnie rysować wierzchołki, tylko tym razem przez poniższą pętlę, odpowiadającą bazowym pomysłom na
            // programy pod przedmiotem Grafika Komputerowa (każde wywołanie metod Apply w pętli zastępuje pojedyńcze
            // wywołanie np. algorytmu Phonga w programach OpenGL)
            // przy kolejnych iteracjach petli zmieniany jest oczywiście stan context'u urządzenia do rysowania
            // (stan shadera), przez co rysowane wówczas wierzchołki będą już odpowiednio obsłużone.
            foreach (EffectPass pass in efekt.CurrentTechnique.Passes)
                pass.Apply();

            // Rysuj applies each pass itself and binds the sphere's buffer, so the parameters set
            // in Update take effect for this draw.
            sfera.Rysuj(efekt);
            base.Draw(gameTime);
        }
    }
}
