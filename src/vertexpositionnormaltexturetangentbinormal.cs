using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MojaPierwszaGraXNA
{
    /// <summary>
    /// Struktura reprezentująca werteks.
    /// Struktura implementuje interfejs IVertexType oraz posiada wymagane do przekazania do urządzenia 
    /// graficznego pola:
    ///  - VertexElements
    ///  - VertexDeclaration
    /// </summary>
    public struct VertexPositionNormalTextureTangentBinormal : IVertexType
    {
        // pola przechowujące dane werteksu wykorzystywane przez shader
        public Vector3 Position;
        /// <summary>
        /// Fields are laid out in declaration order, which fixes the byte offsets 0, 12, 24, 32 and
        /// 44 listed in VertexElements. Reordering or adding a field without changing those offsets
        /// feeds the shader wrong data.
        /// </summary>
        public Vector3 Normal;
        public Vector2 TextureCoordinate;
        /// <summary>
        /// Tangent and Binormal reach the shader as TEXCOORD3 and TEXCOORD4, not under tangent or
        /// binormal semantics, so the shader inputs must use those indices.
        /// </summary>
        public Vector3 Tangent;
        public Vector3 Binormal;

        /// <summary>
        /// Explicit implementation lets vertex buffers read the shared static declaration. The
        /// vertex stride is 56 bytes.
        /// </summary>
        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }

        // konstruktor
        public VertexPositionNormalTextureTangentBinormal(
            Vector3 position, Vector3 normal,
            Vector2 textureCoordinate, Vector3 tangent,
            Vector3 binormal)
        {
            Position = position;
            Normal = normal;
            TextureCoordinate = textureCoordinate;
            Tangent = tangent;
            Binormal = binormal;
        }

        // przekazuje do wykonującego kod graficzny procesora informację o budowie 
        // werteksu, muszą być dokładnie takie, jak w shaderze
        private static readonly VertexElement[] VertexElements =
          new VertexElement[]
          {
               new VertexElement(
                   // dane w werteksie zaczynają się od 0 bajta
                   0, 
                   // trzy kolejne floaty w pamięci na werteks
                   VertexElementFormat.Vector3,
                   // używane do opisu pozycji odpowiadają one semantyce POSITION w shaderze
                   VertexElementUsage.Position,
                   // indeks semantyki, rozróżnia dane o tym samym znaczeniu
                   0),
               new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
               new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
               new VertexElement(32, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 3),
               new VertexElement(44, VertexElementFormat.Vector3, VertexElementUsage.TextureCoordinate, 4),
          };

        // klasa obsługująca przekazanie danych o budowie werteksu do karty graficznej
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(VertexElements);

    }
}
