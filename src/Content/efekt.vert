#version 120
// Efekt "efekt", shader werteksow: oswietlenie Phonga z tekstura, mapa normalnych i mapa
// rozblysku. Pozycja, normalna, styczna i binormalna przechodza do ukladu swiata przez World.
// Przy OswietleniePerPixel rownym false oswietlenie liczone jest tu, dla werteksow.

uniform mat4 WVP;
uniform mat4 World;
uniform bool OswietleniePerPixel;
uniform vec3 PozycjaZrodlaSwiatla;
uniform vec3 PolozenieKamery;
uniform vec4 Ca;
uniform vec4 Cd;

// nazwa atrybutu = VertexElementUsage + indeks semantyki
attribute vec4 Position0;
attribute vec3 Normal0;
attribute vec2 TextureCoordinate0;
attribute vec3 TextureCoordinate3; // styczna
attribute vec3 TextureCoordinate4; // binormalna

varying vec2 wspolrzedneTekstury;
varying vec3 pozycja;
varying vec3 normalna;
varying vec3 styczna;
varying vec3 binormalna;
varying vec4 rozproszone;
varying float rozblysk;

const float wykladnikRozblysku = 32.0;

void main()
{
    // wektory wierszowe jak w XNA: v * M
    gl_Position = Position0 * WVP;
    pozycja = (Position0 * World).xyz;
    normalna = normalize((vec4(Normal0, 0.0) * World).xyz);
    styczna = normalize((vec4(TextureCoordinate3, 0.0) * World).xyz);
    binormalna = normalize((vec4(TextureCoordinate4, 0.0) * World).xyz);
    wspolrzedneTekstury = TextureCoordinate0;
    if (!OswietleniePerPixel)
    {
        vec3 L = normalize(PozycjaZrodlaSwiatla - pozycja);
        vec3 V = normalize(PolozenieKamery - pozycja);
        vec3 R = reflect(-L, normalna);
        rozproszone = Ca + Cd * max(dot(normalna, L), 0.0);
        rozblysk = pow(max(dot(R, V), 0.0), wykladnikRozblysku);
    }
}
