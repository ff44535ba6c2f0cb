/*
 * End-to-end tests run the real game through GraTestowa, one game per test, and steer it from a
 * hook called before each Update, either by setting effect parameters or by pushing SDL key
 * events. After the game exits, each test checks the captured back buffer, the frame count, the
 * World matrix or the fullscreen state.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MojaPierwszaGraXNA.Tests
{
    public class Game1Testy
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RysujeOswietlonaSfereZeSwiatlemZPrawejGory(bool oswietleniePerPixel)
        {
            GraTestowa gra = GraTestowa.Uruchom(g =>
            {
                g.Efekt.Parameters["OswietleniePerPixel"].SetValue(oswietleniePerPixel);
                // Obraz is filled only after a Draw, so the game exits on the second Update and
                // the picture comes from the first frame, which was drawn with the parameter
                // already set.
                if (g.Obraz != null) g.Exit();
            });

            const int szerokosc = 800, srodekX = 400, srodekY = 240;
            // Brightness is the length of the RGB vector, so only pure black gives 0 and white
            // gives about 1.73.
            float Jasnosc(int x, int y) => gra.Obraz[y * szerokosc + x].ToVector3().Length();
            Assert.Equal(0, Jasnosc(5, 5));
            Assert.Equal(0, Jasnosc(srodekX + 300, srodekY));
            Assert.True(Jasnosc(srodekX, srodekY) > 0.5f);
            // prawa góra, w stronę światła w (1, 1, 1), jaśniejsza niż lewy dół
            Assert.True(Jasnosc(srodekX + 70, srodekY - 70) > Jasnosc(srodekX - 70, srodekY + 70) + 0.3f);
            // promień 0.75 w oknie o wysokości 2: sfera zajmuje trzy czwarte z 480 wierszy
            int wiersze = 0;
            for (int y = 0; y < 480; y++)
                if (Jasnosc(srodekX, y) > 0) wiersze++;
            // 0.75 × 480 = 360 lit rows, with a margin of four for edge pixels.
            Assert.InRange(wiersze, 356, 364);
        }

        [Fact]
        public void EscZamykaGre()
        {
            GraTestowa gra = GraTestowa.Uruchom(g => { if (g.Klatka == 1) GraTestowa.Klawisz(Keys.Escape, true); });
            // Without Esc the game would only stop by itself when Klatka passes MaksimumKlatek,
            // which is 300.
            Assert.True(gra.Klatka < GraTestowa.MaksimumKlatek);
        }

        [Fact]
        public void GoraIDolPochylajaSfereWokolOsiX()
        {
            float biegunPoGorze = 0, biegunPoDole = 0;
            // bieguny sfery leżą na jej osi +Z, którą World obraca do osi Y świata
            float Biegun(GraTestowa g) => Vector3.TransformNormal(Vector3.UnitZ, g.Efekt.Parameters["World"].GetValueMatrix()).Z;
            GraTestowa.Uruchom(g =>
            {
                if (g.Klatka == 1)
                {
                    Assert.Equal(0, Biegun(g), 3);
                    GraTestowa.Klawisz(Keys.Up, true);
                }
                // Down is held twice as long as Up, so by frame 17 the tilt has swung back past
                // zero to the other side.
                if (g.Klatka == 6)
                {
                    GraTestowa.Klawisz(Keys.Up, false);
                    GraTestowa.Klawisz(Keys.Down, true);
                }
                if (g.Klatka == 7) biegunPoGorze = Biegun(g);
                if (g.Klatka == 17)
                {
                    biegunPoDole = Biegun(g);
                    g.Exit();
                }
            });
            // Góra odchyla biegun od kamery (−Z), Dół ku niej (+Z)
            Assert.True(biegunPoGorze < -0.03f, biegunPoGorze.ToString());
            Assert.True(biegunPoDole > 0.03f, biegunPoDole.ToString());
        }

        [Fact]
        public void SpacjaPrzytrzymanaPrzelaczaPelnyEkranRaz()
        {
            bool przed = false, po = false;
            GraTestowa.Uruchom(g =>
            {
                if (g.Klatka == 1)
                {
                    przed = g.Urzadzenie.IsFullScreen;
                    GraTestowa.Klawisz(Keys.Space, true);
                }
                // spacja wciśnięta przez cztery klatki, od 2. do 5.
                if (g.Klatka == 5) GraTestowa.Klawisz(Keys.Space, false);
                if (g.Klatka == 6)
                {
                    po = g.Urzadzenie.IsFullScreen;
                    g.Exit();
                }
            });
            // A toggle on every frame of the hold could leave the state unchanged after an even
            // count, so a difference here shows the toggle did not leave the state as it was.
            Assert.NotEqual(przed, po);
        }
    }
}
