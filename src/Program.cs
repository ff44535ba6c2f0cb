#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace MojaPierwszaGraXNA
{
#if WINDOWS || XBOX
	static class Program
	{
		/// <summary>
		/// Główny punkt wejścia do programu.
		/// </summary>
		static void Main(string[] args)
		{
			using (Game1 game = new Game1())
			{
				game.Run();
			}
		}
	}
#endif
}
