// Stand-in for MonoGame's effect compiler (mgfxc). That compiler turns an HLSL .fx file into
// OpenGL shaders, but on Linux it needs Wine and Windows' DirectX shader compiler, which these
// machines do not have. This program takes the effect already written as two GLSL 1.20 shaders
// (NAME.vert and NAME.frag) and packs them into the .xnb file that MonoGame.Framework.DesktopGL
// 3.8.3 loads with Content.Load<Effect>: one technique with one pass.
//
//   KompilatorEfektow NAME.vert NAME.frag NAME.xnb
//
// - Every `uniform TYPE NAME;` line becomes an effect parameter named NAME: mat4 → Matrix 4 × 4,
//   vec4/vec3 → Vector, bool → Scalar Bool, sampler2D → Texture2D with a sampler of its own.
// - The GL runtime uploads parameters only as one array of vec4 registers (glUniform4fv), so the
//   non-texture parameters of both shaders share one constant buffer, `uniform vec4 parametry[N]`,
//   and each declaration is replaced by a #define that reads its registers back as the declared
//   type: the shaders keep writing `mat4 WVP`, `bool OswietleniePerPixel` and so on.
// - A vertex attribute's name is its VertexElementUsage followed by its usage index, e.g.
//   `attribute vec3 TextureCoordinate3;`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Graphics;

namespace MojaPierwszaGraXNA.KompilatorEfektow
{
    class Parametr
    {
        public string Nazwa;
        public string TypGlsl;
        public EffectParameterClass Klasa;
        public EffectParameterType Typ;
        public byte Wiersze;
        public byte Kolumny;
        // pierwszy rejestr vec4 w buforze stałych (parametry tekstur go nie mają)
        public int Rejestr;
    }

    class Shader
    {
        public bool Werteksowy;
        public string Zrodlo;
        public List<Parametr> Samplery = new List<Parametr>();
        public List<(string Nazwa, VertexElementUsage Uzycie, byte Indeks)> Atrybuty =
            new List<(string, VertexElementUsage, byte)>();
    }

    static class Program
    {
        const string NazwaBufora = "parametry";
        static readonly Regex Uniform = new Regex(@"^\s*uniform\s+(\w+)\s+(\w+)\s*;");
        static readonly Regex Atrybut = new Regex(@"^\s*attribute\s+\w+\s+([A-Za-z]+)(\d+)\s*;");

        static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("użycie: KompilatorEfektow NAZWA.vert NAZWA.frag NAZWA.xnb");
                return 1;
            }
            string[][] zrodla = { File.ReadAllLines(args[0]), File.ReadAllLines(args[1]) };

            // parametry obu shaderów, każdy raz, w kolejności pierwszej deklaracji
            List<Parametr> parametry = new List<Parametr>();
            int rejestry = 0;
            foreach (string linia in zrodla.SelectMany(z => z))
            {
                Match m = Uniform.Match(linia);
                if (!m.Success || parametry.Any(p => p.Nazwa == m.Groups[2].Value))
                    continue;
                Parametr parametr = NowyParametr(m.Groups[1].Value, m.Groups[2].Value);
                if (parametr.Klasa != EffectParameterClass.Object)
                {
                    parametr.Rejestr = rejestry;
                    rejestry += parametr.Wiersze;
                }
                parametry.Add(parametr);
            }

            Shader[] shadery = { Przepisz(zrodla[0], true, parametry, rejestry), Przepisz(zrodla[1], false, parametry, rejestry) };
            byte[] mgfx = ZapiszMgfx(parametry, rejestry, shadery);
            ZapiszXnb(args[2], mgfx);
            return 0;
        }

        static Parametr NowyParametr(string typGlsl, string nazwa)
        {
            Parametr p = new Parametr { Nazwa = nazwa, TypGlsl = typGlsl, Typ = EffectParameterType.Single, Wiersze = 1 };
            switch (typGlsl)
            {
                case "mat4": p.Klasa = EffectParameterClass.Matrix; p.Wiersze = 4; p.Kolumny = 4; break;
                case "vec4": p.Klasa = EffectParameterClass.Vector; p.Kolumny = 4; break;
                case "vec3": p.Klasa = EffectParameterClass.Vector; p.Kolumny = 3; break;
                case "bool": p.Klasa = EffectParameterClass.Scalar; p.Typ = EffectParameterType.Bool; p.Kolumny = 1; break;
                case "sampler2D": p.Klasa = EffectParameterClass.Object; p.Typ = EffectParameterType.Texture2D; p.Wiersze = 0; break;
                default: throw new NotSupportedException("uniform " + typGlsl + " " + nazwa);
            }
            return p;
        }

        /// <summary>
        /// Replaces each non-texture uniform by a #define that reads the shared buffer, declares
        /// that buffer after #version, and lists the shader's samplers and attributes.
        /// </summary>
        static Shader Przepisz(string[] linie, bool werteksowy, List<Parametr> parametry, int rejestry)
        {
            Shader shader = new Shader { Werteksowy = werteksowy };
            StringBuilder zrodlo = new StringBuilder();
            foreach (string linia in linie)
            {
                Match m = Uniform.Match(linia);
                Match a = Atrybut.Match(linia);
                if (m.Success && m.Groups[1].Value != "sampler2D")
                {
                    Parametr p = parametry.First(x => x.Nazwa == m.Groups[2].Value);
                    string r = NazwaBufora + "[" + p.Rejestr + "]";
                    string wyrazenie =
                        p.TypGlsl == "mat4" ? "mat4(" + string.Join(", ", Enumerable.Range(p.Rejestr, 4).Select(i => NazwaBufora + "[" + i + "]")) + ")" :
                        p.TypGlsl == "vec3" ? r + ".xyz" :
                        p.TypGlsl == "bool" ? "(" + r + ".x != 0.0)" : r;
                    zrodlo.AppendLine("#define " + p.Nazwa + " " + wyrazenie);
                    continue;
                }
                if (m.Success)
                    shader.Samplery.Add(parametry.First(x => x.Nazwa == m.Groups[2].Value));
                if (a.Success && werteksowy)
                    shader.Atrybuty.Add((a.Groups[1].Value + a.Groups[2].Value,
                        Enum.Parse<VertexElementUsage>(a.Groups[1].Value), byte.Parse(a.Groups[2].Value)));
                zrodlo.AppendLine(linia);
                if (linia.TrimStart().StartsWith("#version") && rejestry > 0)
                    zrodlo.AppendLine("uniform vec4 " + NazwaBufora + "[" + rejestry + "];");
            }
            shader.Zrodlo = zrodlo.ToString();
            return shader;
        }

        static byte[] ZapiszMgfx(List<Parametr> parametry, int rejestry, Shader[] shadery)
        {
            MemoryStream strumien = new MemoryStream();
            BinaryWriter w = new BinaryWriter(strumien);
            w.Write(Encoding.ASCII.GetBytes("MGFX"));
            w.Write((byte)10);
            w.Write((byte)0);
            // klucz efektu: skrót obu przepisanych shaderów
            w.Write(BitConverter.ToInt32(SHA256.HashData(Encoding.ASCII.GetBytes(shadery[0].Zrodlo + shadery[1].Zrodlo)), 0));

            // bufor stałych: jeden, wspólny dla obu shaderów
            List<Parametr> wBuforze = parametry.Where(p => p.Klasa != EffectParameterClass.Object).ToList();
            w.Write(rejestry > 0 ? 1 : 0);
            if (rejestry > 0)
            {
                w.Write(NazwaBufora);
                w.Write((short)(rejestry * 16));
                w.Write(wBuforze.Count);
                foreach (Parametr p in wBuforze)
                {
                    w.Write(parametry.IndexOf(p));
                    w.Write((ushort)(p.Rejestr * 16));
                }
            }

            w.Write(shadery.Length);
            foreach (Shader s in shadery)
            {
                w.Write(s.Werteksowy);
                byte[] kod = Encoding.ASCII.GetBytes(s.Zrodlo);
                w.Write(kod.Length);
                w.Write(kod);
                w.Write((byte)s.Samplery.Count);
                for (int i = 0; i < s.Samplery.Count; i++)
                {
                    w.Write((byte)0); // sampler 2D
                    w.Write((byte)i); // slot tekstury
                    w.Write((byte)i); // slot samplera
                    w.Write(false);   // stan samplera zostaje taki, jak na urządzeniu
                    w.Write(s.Samplery[i].Nazwa);
                    w.Write((byte)parametry.IndexOf(s.Samplery[i]));
                }
                w.Write((byte)(rejestry > 0 ? 1 : 0));
                if (rejestry > 0)
                    w.Write((byte)0);
                w.Write((byte)s.Atrybuty.Count);
                foreach (var a in s.Atrybuty)
                {
                    w.Write(a.Nazwa);
                    w.Write((byte)a.Uzycie);
                    w.Write(a.Indeks);
                    w.Write((short)0);
                }
            }

            w.Write(parametry.Count);
            foreach (Parametr p in parametry)
            {
                w.Write((byte)p.Klasa);
                w.Write((byte)p.Typ);
                w.Write(p.Nazwa);
                w.Write(""); // semantyka
                w.Write(0);  // adnotacje
                w.Write(p.Wiersze);
                w.Write(p.Kolumny);
                w.Write(0);  // elementy tablicy
                w.Write(0);  // pola struktury
                if (p.Klasa != EffectParameterClass.Object)
                    for (int i = 0; i < p.Wiersze * p.Kolumny; i++)
                        w.Write(0f);
            }

            // jedna technika z jednym przejściem
            w.Write(1);
            w.Write("Technika");
            w.Write(0);
            w.Write(1);
            w.Write("Przejscie");
            w.Write(0);
            w.Write(0); // shader werteksów
            w.Write(1); // shader pikseli
            w.Write(false);
            w.Write(false);
            w.Write(false);

            w.Write(Encoding.ASCII.GetBytes("MGFX"));
            return strumien.ToArray();
        }

        static void ZapiszXnb(string sciezka, byte[] mgfx)
        {
            MemoryStream strumien = new MemoryStream();
            BinaryWriter w = new BinaryWriter(strumien);
            w.Write(Encoding.ASCII.GetBytes("XNBd"));
            w.Write((byte)5);
            w.Write((byte)0);
            w.Write(0); // rozmiar pliku, uzupełniany niżej
            w.Write7BitEncodedInt(1);
            w.Write("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework");
            w.Write(0);
            w.Write7BitEncodedInt(0);
            w.Write7BitEncodedInt(1);
            w.Write(mgfx.Length);
            w.Write(mgfx);
            w.Seek(6, SeekOrigin.Begin);
            w.Write((int)strumien.Length);
            File.WriteAllBytes(sciezka, strumien.ToArray());
        }
    }
}
