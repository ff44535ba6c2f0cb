/*
 * Assembles a lamp from five quadrics built once in the constructor and draws them with a
 * BasicEffect whose world matrix it changes for each part. Rysuj places each part by appending a
 * rotation and offset to the caller's world matrix, then puts that matrix back.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MojaPierwszaGraXNA
{
    class Lampa
    {
        private GraphicsDevice gd;
        private Kwadryka zbiornik;
        private Kwadryka abazurBok;
        private Kwadryka abazurGora;
        private Kwadryka podstawkaZarowki;
        private Kwadryka zarowka;

        public Lampa(GraphicsDevice gd)
        { 
            this.gd = gd;
            zbiornik = Kwadryka.StworzSfere(gd, 0.4f, 100, 100, Color.Green);
            podstawkaZarowki = Kwadryka.StworzWalec(gd, 0.05f, 0.1f, 100, Color.LimeGreen);
            zarowka = Kwadryka.StworzSfere(gd, 0.1f, 100, 100, Color.Yellow);
            Color kolorAbazuru = Color.Lime;
            kolorAbazuru.A = 230;
            abazurBok = Kwadryka.StworzScietyStozek(gd, 0.45f, 0.25f, 0.55f, 100, kolorAbazuru);
            abazurGora = Kwadryka.StworzDysk(gd, 0.25f, 0.15f, 100, kolorAbazuru);
        }

        public void Rysuj(BasicEffect efekt)
        {
            Matrix oryginalnaMacierzSwiata = efekt.World;

            efekt.World *= Matrix.CreateTranslation(0f, -0.25f, 0f);
            zbiornik.Rysuj(efekt);
            // Rotating by -π/2 about X turns the quadrics' +z axis into +y, so the socket cylinder
            // stands upright from y = 0.15, with the bulb centred a further 0.15 higher, at y =
            // 0.30.
            efekt.World = oryginalnaMacierzSwiata *
                Matrix.CreateRotationX(-MathHelper.PiOver2) *
                Matrix.CreateTranslation(0f, 0.15f, 0f);
            podstawkaZarowki.Rysuj(efekt);
            efekt.World *= Matrix.CreateTranslation(0f, 0.15f, 0f);
            zarowka.Rysuj(efekt);
            // The shade parts are drawn last with non-premultiplied blending, and this blend state
            // stays set after Rysuj returns.
            gd.BlendState = BlendState.NonPremultiplied;
            efekt.World = oryginalnaMacierzSwiata *
                Matrix.CreateRotationX(-MathHelper.PiOver2);
            abazurBok.Rysuj(efekt);
            // Lifting the ring to y = 0.55 sets it on the shade's top edge, where its 0.25 outer
            // radius matches the frustum's top radius.
            efekt.World *= Matrix.CreateTranslation(0f, 0.55f, 0f);
            abazurGora.Rysuj(efekt);
            // Restoring the saved matrix hands the caller's effect back with its world matrix as
            // it was passed in.
            efekt.World = oryginalnaMacierzSwiata;
        }

    }
}
