#version 120
// Efekt "efekt", shader pikseli: kolor = Tekstura * (Ca + Cd * max(N.L, 0))
//                                      + MapaRozblysku * max(R.V, 0)^k, alfa 1.
// Przy OswietleniePerPixel normalna N pochodzi z MapaNormalnych (rgb * 2 - 1 w ukladzie
// T, B, N), inaczej uzywane jest oswietlenie policzone w shaderze werteksow.

uniform bool OswietleniePerPixel;
uniform vec3 PozycjaZrodlaSwiatla;
uniform vec3 PolozenieKamery;
uniform vec4 Ca;
uniform vec4 Cd;
uniform sampler2D Tekstura;
uniform sampler2D MapaNormalnych;
uniform sampler2D MapaRozblysku;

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
    vec4 swiatloRozproszone = rozproszone;
    float swiatloRozblysku = rozblysk;
    if (OswietleniePerPixel)
    {
        vec3 n = texture2D(MapaNormalnych, wspolrzedneTekstury).rgb * 2.0 - 1.0;
        vec3 N = normalize(n.x * normalize(styczna) + n.y * normalize(binormalna) + n.z * normalize(normalna));
        vec3 L = normalize(PozycjaZrodlaSwiatla - pozycja);
        vec3 V = normalize(PolozenieKamery - pozycja);
        vec3 R = reflect(-L, N);
        swiatloRozproszone = Ca + Cd * max(dot(N, L), 0.0);
        swiatloRozblysku = pow(max(dot(R, V), 0.0), wykladnikRozblysku);
    }
    vec3 kolor = texture2D(Tekstura, wspolrzedneTekstury).rgb * swiatloRozproszone.rgb
        + texture2D(MapaRozblysku, wspolrzedneTekstury).rgb * swiatloRozblysku;
    gl_FragColor = vec4(kolor, 1.0);
}
