/*
 * Builds quadric meshes (cylinders, cones, frusta, rings, full discs and spheres) as vertex
 * buffers of triangle strips and draws them with a given effect. Every shape except the sphere is
 * one strip made by the frustum builder from a bottom radius, top radius, base height and height.
 * The sphere stacks one such frustum band per latitude step, then overwrites each band's normals
 * and texture coordinates with spherical ones. The bands are stored back to back in one buffer,
 * and Rysuj draws them as separate strips using the per-band vertex count.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MojaPierwszaGraXNA
{
    /// <summary>
    /// Tag recording which factory built a quadric; each public factory sets it after construction,
    /// and Rysuj does not branch on it.
    /// </summary>
    enum TypKwadryki
    { 
        ScietyStozek,
        Walec,
        Stozek,
        Dysk,
        Kolo,
        Sfera
    }

    /// <summary>
    /// Zunifikowana reprezentacja kwadryki. Każda kwadryka budowana jest z pasów trójkątów (triangle strip)
    /// opartych na ściętym stożku; werteksy wszystkich pasów przechowywane są w jednym buforze werteksów.
    /// </summary>   
    class Kwadryka
    {
        private TypKwadryki typKwadryki;
        private GraphicsDevice gd;
        private VertexBuffer buforWerteksow = null;
        /// <summary>
        /// Vertices per strip, always twice the section count because each section contributes one
        /// bottom and one top vertex.
        /// </summary>
        private int iloscWerteksowWPasmie;
        /// <summary>
        /// Number of strips in the buffer; it stays 1 for every shape but the sphere, which sets it
        /// to its band count.
        /// </summary>
        private int iloscPasm = 1;

        /// <summary>
        /// Returns the strip of one frustum around the z axis: even indices lie on the bottom ring
        /// at z = polozeniePodstawy and odd indices on the top ring at z = polozeniePodstawy +
        /// wysokosc, so consecutive pairs zigzag into a triangle strip.
        /// </summary>
        private static VertexPositionNormalTextureTangentBinormal[] BudujTabliceWerteksowScietegoStozka(float promienDolny, float promienGorny, 
            float polozeniePodstawy, float wysokosc, int iloscSekcji, Color kolor)
        {
            int iloscWerteksow = 2 * iloscSekcji;
            VertexPositionNormalTextureTangentBinormal[] tablicaWerteksow =
                new VertexPositionNormalTextureTangentBinormal[iloscWerteksow];
            // Dividing by iloscSekcji - 1 puts the last pair at angle 2π, on the same positions as
            // the first pair, which closes the seam while giving that pair texture u = 1 instead
            // of 0; with 100 sections the step is 2π/99.
            float kat = 2 * MathHelper.Pi / (iloscSekcji - 1);
            for (int i = 0; i < iloscSekcji; i++)
            {
                float aktualnyKat = i * kat;
                Vector3 wektorKierunkowyPromienia = new Vector3((float)Math.Cos(aktualnyKat), 
                    (float)Math.Sin(aktualnyKat), 0.0f);
                tablicaWerteksow[2 * i].Position = ( promienDolny * wektorKierunkowyPromienia +
                    polozeniePodstawy * Vector3.UnitZ );
                tablicaWerteksow[2 * i + 1].Position = ( promienGorny * wektorKierunkowyPromienia +
                    (polozeniePodstawy + wysokosc) * Vector3.UnitZ );
                // The normal is perpendicular to the slant line: its radial part is the height and
                // its z part the radius drop, both scaled to unit length. For the cone (0.75, 0,
                // 1) the drop is 0.75 and the length 1.25, so the normal at angle 0 is (0.8, 0,
                // 0.6); a cylinder gets (cos, sin, 0).
                float roznicaPromieni = promienDolny - promienGorny;
                float wypadkowaSkladowyR = (float)Math.Sqrt(roznicaPromieni * roznicaPromieni + wysokosc * wysokosc);
                float skladowaR = roznicaPromieni / wypadkowaSkladowyR;
                float skladowaZ = wysokosc / wypadkowaSkladowyR;
                Vector3 wektorNormalny = new Vector3((float)Math.Cos(aktualnyKat) * skladowaZ,
                    (float)Math.Sin(aktualnyKat) * skladowaZ, skladowaR);
                tablicaWerteksow[2 * i].Normal = wektorNormalny;
                tablicaWerteksow[2 * i + 1].Normal = wektorNormalny;
                // The tangent runs along the slant from the bottom vertex to the top one, and the
                // binormal is the negated cross product of normal and tangent, so both vertices of
                // a pair share one frame.
                Vector3 wektorStycznej = Vector3.Normalize(tablicaWerteksow[2 * i + 1].Position - tablicaWerteksow[2 * i].Position);
                tablicaWerteksow[2 * i].Tangent = wektorStycznej;
                tablicaWerteksow[2 * i + 1].Tangent = wektorStycznej;
                Vector3 wektorBinormalnej = -Vector3.Cross(wektorNormalny, wektorStycznej);
                tablicaWerteksow[2 * i].Binormal = wektorBinormalnej;
                tablicaWerteksow[2 * i + 1].Binormal = wektorBinormalnej;
                // u follows the angle from 0 to 1; v is 1 on the bottom ring and 0 on the top
                // ring.
                tablicaWerteksow[2 * i].TextureCoordinate  = new Vector2(aktualnyKat / (2 * MathHelper.Pi), 1);
                tablicaWerteksow[2 * i + 1].TextureCoordinate = new Vector2(aktualnyKat / (2 * MathHelper.Pi), 0);
            }
            return tablicaWerteksow;
        }

        /// <summary>
        /// Shared path of the single-strip factories: stores the device, sets the strip length,
        /// builds the frustum vertices and uploads them; iloscPasm keeps its default 1 and the
        /// caller sets the type.
        /// </summary>
        private static Kwadryka StworzKwadryke(GraphicsDevice gd, float promienDolny, float promienGorny,
            float polozeniePodstawy, float wysokosc, int iloscSekcji, Color kolor)
        {
            Kwadryka kwadryka = new Kwadryka();
            kwadryka.gd = gd;
            kwadryka.iloscWerteksowWPasmie = 2 * iloscSekcji;
            VertexPositionNormalTextureTangentBinormal[] tablicaWerteksow =
                BudujTabliceWerteksowScietegoStozka(promienDolny, promienGorny, polozeniePodstawy, wysokosc, iloscSekcji, kolor);
            kwadryka.ZbudujBuforWerteksow(tablicaWerteksow);
            return kwadryka;
        }

        public static Kwadryka StworzScietyStozek(GraphicsDevice gd, float promienDolny, float promienGorny,
            float wysokosc, int iloscSekcji, Color kolor)
        {
            Kwadryka kwadryka = StworzKwadryke(gd, promienDolny, promienGorny, 0, wysokosc, iloscSekcji, kolor);
            kwadryka.typKwadryki = TypKwadryki.ScietyStozek;
            return kwadryka;
        }
        
        public static Kwadryka StworzWalec(GraphicsDevice gd, float promien,
            float wysokosc, int iloscSekcji, Color kolor)
        {
            Kwadryka kwadryka = StworzKwadryke(gd, promien, promien, 0, wysokosc, iloscSekcji, kolor);
            kwadryka.typKwadryki = TypKwadryki.Walec;
            return kwadryka;
        }
        public static Kwadryka StworzStozek(GraphicsDevice gd, float promien, 
            float wysokosc, int iloscSekcji, Color kolor)
        {
            Kwadryka kwadryka = StworzKwadryke(gd, promien, 0, 0, wysokosc, iloscSekcji, kolor);
            kwadryka.typKwadryki = TypKwadryki.Stozek;
            return kwadryka;
        }

        public static Kwadryka StworzDysk(GraphicsDevice gd, float promienWewnetrzny, float promienZewnetrzny,
            int iloscSekcji, Color kolor)
        {
            // A ring is a zero-height frustum whose bottom ring is the outer radius and top ring
            // the inner one, so the strip fills the annulus in the z = 0 plane; with (0.25, 0.75)
            // the radius drop is 0.5 and the normal comes out as (0, 0, 1).
            Kwadryka kwadryka = StworzKwadryke(gd, promienZewnetrzny, promienWewnetrzny, 0, 0, iloscSekcji, kolor);
            kwadryka.typKwadryki = TypKwadryki.Dysk;
            return kwadryka;
        }

        public static Kwadryka StworzKolo(GraphicsDevice gd, float promien, 
            int iloscSekcji, Color kolor)
        {
            // A full disc is the same flat frustum with the top radius at zero, so every odd
            // vertex sits at the centre.
            Kwadryka kwadryka = StworzKwadryke(gd, promien, 0, 0, 0, iloscSekcji, kolor);
            kwadryka.typKwadryki = TypKwadryki.Kolo;
            return kwadryka;
        }

        /// <summary>
        /// Builds iloscSekcjiNaPoludnikach bands, band i spanning polar angles iπ/n to (i+1)π/n
        /// measured from +z; with 100 by 100 that is 100 strips of 200 vertices, 20000 in one
        /// buffer. Band 0 has r_dolne = 0, so all its odd vertices sit on the +z pole.
        /// </summary>
        public static Kwadryka StworzSfere(GraphicsDevice gd, float promien,
            int iloscSekcjiNaRownoleznikach, int iloscSekcjiNaPoludnikach, Color kolor)
        {
            Kwadryka kwadryka = new Kwadryka();
            kwadryka.gd = gd;
            kwadryka.typKwadryki = TypKwadryki.Sfera;
            kwadryka.iloscWerteksowWPasmie = 2 * iloscSekcjiNaRownoleznikach;
            kwadryka.iloscPasm = iloscSekcjiNaPoludnikach;
            List<VertexPositionNormalTextureTangentBinormal> tablicaWerteksow =
                new List<VertexPositionNormalTextureTangentBinormal>(kwadryka.iloscPasm * kwadryka.iloscWerteksowWPasmie * 2);

            //z = r*cos(beta), r = r*sin(beta), beta € [0, pi]
            double skok_szerokosci = Math.PI / iloscSekcjiNaPoludnikach;
            for (int i = 0; i < iloscSekcjiNaPoludnikach; i++)
            {
                double szerokosc_dolna = i * skok_szerokosci;
                double szerokosc_gorna = (i + 1) * skok_szerokosci;
                float z_dolne = (float)(promien * Math.Cos(szerokosc_dolna));
                float z_gorne = (float)(promien * Math.Cos(szerokosc_gorna));
                float r_dolne = (float)(promien * Math.Sin(szerokosc_dolna));
                float r_gorne = (float)(promien * Math.Sin(szerokosc_gorna));
                // Because z = promien·cos(angle) falls as the angle grows, the larger angle gives
                // the lower z; it is passed as the base with radius r_gorne, and the positive
                // height z_dolne - z_gorne reaches up to the ring of the smaller angle. Even
                // vertices therefore belong to szerokosc_gorna and odd ones to szerokosc_dolna.
                VertexPositionNormalTextureTangentBinormal[] pas_tablicaWerteksow =
                    BudujTabliceWerteksowScietegoStozka(r_gorne, r_dolne, z_gorne, z_dolne - z_gorne, iloscSekcjiNaRownoleznikach, kolor);
                //Normal[ [Position - (0, 0, z)] / |Position - (0, 0, z)| ], z € {z_dolne, z_gorne}
                double skok_dlugosci = 2 * Math.PI / (iloscSekcjiNaRownoleznikach - 1);
                for (int j = 0; j < iloscSekcjiNaRownoleznikach; j++)
                {
                    double dlugosc = j * skok_dlugosci;
                    // The slant normals from the builder are replaced by each vertex's unit radial
                    // direction, using the builder's longitude step so each normal matches its
                    // position; tangent and binormal keep the band's slant frame.
                    pas_tablicaWerteksow[2 * j].Normal.X = (float)(Math.Cos(dlugosc) * Math.Sin(szerokosc_gorna));
                    pas_tablicaWerteksow[2 * j].Normal.Y = (float)(Math.Sin(dlugosc) * Math.Sin(szerokosc_gorna));
                    pas_tablicaWerteksow[2 * j].Normal.Z = (float)(Math.Cos(szerokosc_gorna));
                    pas_tablicaWerteksow[2 * j + 1].Normal.X = (float)(Math.Cos(dlugosc) * Math.Sin(szerokosc_dolna));
                    pas_tablicaWerteksow[2 * j + 1].Normal.Y = (float)(Math.Sin(dlugosc) * Math.Sin(szerokosc_dolna));
                    pas_tablicaWerteksow[2 * j + 1].Normal.Z = (float)(Math.Cos(szerokosc_dolna));
                }
                //Texture Coordinates
                skok_dlugosci = 2 * Math.PI / (iloscSekcjiNaRownoleznikach - 1);
                for (int j = 0; j < iloscSekcjiNaRownoleznikach; j++)
                {
                    double dlugosc = j * skok_dlugosci;
                    // v is the polar angle over π, 0 at the +z pole and 1 at the -z pole, so it
                    // runs continuously across bands instead of the builder's 1 and 0 per strip.
                    pas_tablicaWerteksow[2 * j].TextureCoordinate = new Vector2
                        (
                            (float) dlugosc / (float) (2 * Math.PI),
                            (float) szerokosc_gorna / (float) Math.PI
                        );
                    pas_tablicaWerteksow[2 * j + 1].TextureCoordinate = new Vector2
                        (
                            (float) dlugosc / (float)(2 * Math.PI),
                            ((float)szerokosc_dolna) / (float)Math.PI
                        );
                }
                tablicaWerteksow.AddRange(pas_tablicaWerteksow);

            }
            kwadryka.ZbudujBuforWerteksow(tablicaWerteksow.ToArray());
            return kwadryka;
        }

        /// <summary>
        /// Allocates a buffer exactly as long as the array on the stored device and uploads it
        /// once; WriteOnly means this class never reads the data back.
        /// </summary>
        private void ZbudujBuforWerteksow(VertexPositionNormalTextureTangentBinormal[] tablicaWerteksow)
        {
            buforWerteksow = new VertexBuffer(gd, VertexPositionNormalTextureTangentBinormal.VertexDeclaration,
                tablicaWerteksow.Length,
                BufferUsage.WriteOnly);
            buforWerteksow.SetData(tablicaWerteksow);
        }

        public TypKwadryki TypKwadryki
        {
            get { return typKwadryki; }
        }
        public VertexBuffer BuforWerteksow
        {
            get { return buforWerteksow; }
        }
        public int IloscWerteksowWPasmie
        {
            get { return iloscWerteksowWPasmie; }
        }
        public int IloscPasm
        {
            get { return iloscPasm; }
        }
        /// <summary>
        /// Applies each pass itself and, per pass, draws every band as its own strip from offset
        /// i·iloscWerteksowWPasmie, so strips never join across band boundaries; for the sphere,
        /// band 3 starts at vertex 600 and covers 198 triangles.
        /// </summary>
        public void Rysuj(Effect efekt)
        {
            foreach (EffectPass pass in efekt.CurrentTechnique.Passes)
            {
                pass.Apply();
                gd.SetVertexBuffer(buforWerteksow);
                // pas o n werteksach rysowany jako triangle strip składa się z n - 2 trójkątów
                for (int i = 0; i < iloscPasm; i++)
                    gd.DrawPrimitives(PrimitiveType.TriangleStrip, i * iloscWerteksowWPasmie, iloscWerteksowWPasmie - 2);
            }
        }
    }
}
