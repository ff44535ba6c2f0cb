using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MojaPierwszaGraXNA.Tests
{
    /// <summary>
    /// Game1 as Program runs it, with a hook before each Update and the back buffer read after
    /// each Draw. It exits by itself after MaksimumKlatek frames, so a broken job fails instead
    /// of hanging.
    /// </summary>
    class GraTestowa : Game1
    {
        // MonoGame keeps to the thread that started its first game, and disposing or finalizing
        // a game's GL context breaks the next one: every game runs on one thread and is kept,
        // undisposed, until the tests end.
        static readonly BlockingCollection<Action> Kolejka = new BlockingCollection<Action>();
        static readonly List<GraTestowa> Gry = new List<GraTestowa>();

        static GraTestowa()
        {
            new Thread(() => { foreach (Action zadanie in Kolejka.GetConsumingEnumerable()) zadanie(); }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Runs a new game to its end, calling przedUpdate before each of its Updates.
        /// </summary>
        public static GraTestowa Uruchom(Action<GraTestowa> przedUpdate)
        {
            TaskCompletionSource<GraTestowa> koniec = new TaskCompletionSource<GraTestowa>();
            Kolejka.Add(() =>
            {
                try
                {
                    GraTestowa gra = new GraTestowa { PrzedUpdate = przedUpdate };
                    Gry.Add(gra);
                    gra.Run();
                    koniec.SetResult(gra);
                }
                catch (Exception e)
                {
                    koniec.SetException(e);
                }
            });
            return koniec.Task.GetAwaiter().GetResult();
        }

        public const int MaksimumKlatek = 300;
        public int Klatka;
        Action<GraTestowa> PrzedUpdate;
        public Color[] Obraz;

        public Effect Efekt => Content.Load<Effect>("efekt");
        public GraphicsDeviceManager Urzadzenie =>
            (GraphicsDeviceManager)Services.GetService(typeof(IGraphicsDeviceManager));

        protected override void Update(GameTime gameTime)
        {
            if (++Klatka > MaksimumKlatek) Exit();
            PrzedUpdate(this);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            Obraz = new Color[GraphicsDevice.PresentationParameters.BackBufferWidth *
                GraphicsDevice.PresentationParameters.BackBufferHeight];
            GraphicsDevice.GetBackBufferData(Obraz);
        }

        /// <summary>
        /// Pushes a key event into the SDL library that MonoGame loaded, as the window gets it.
        /// </summary>
        public static void Klawisz(Keys klawisz, bool wcisniety)
        {
            // SDL_Keycode and SDL_Scancode of the keys the game reads
            (int kod, int skankod) = klawisz switch
            {
                Keys.Escape => (27, 41),
                Keys.Space => (32, 44),
                Keys.Up => (0x40000052, 82),
                Keys.Down => (0x40000051, 81),
                _ => throw new ArgumentException(klawisz.ToString()),
            };
            // SDL_KeyboardEvent inside the 56-byte SDL_Event: type, timestamp, windowID, state,
            // repeat, padding, then keysym: scancode, sym, mod
            byte[] zdarzenie = new byte[56];
            BitConverter.TryWriteBytes(zdarzenie.AsSpan(0), wcisniety ? 0x300 : 0x301);
            zdarzenie[12] = (byte)(wcisniety ? 1 : 0);
            BitConverter.TryWriteBytes(zdarzenie.AsSpan(16), skankod);
            BitConverter.TryWriteBytes(zdarzenie.AsSpan(20), kod);
            unsafe
            {
                fixed (byte* wskaznik = zdarzenie)
                    if (SDL_PushEvent(wskaznik) != 1)
                        throw new InvalidOperationException("SDL_PushEvent");
            }
        }

        static unsafe int SDL_PushEvent(byte* zdarzenie)
        {
            string sdl = File.ReadLines("/proc/self/maps").Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                .Where(p => p.Length > 5 && p[5].Contains("libSDL2")).Select(p => p[5]).First();
            var funkcja = (delegate* unmanaged<byte*, int>)NativeLibrary.GetExport(NativeLibrary.Load(sdl), "SDL_PushEvent");
            return funkcja(zdarzenie);
        }
    }
}
