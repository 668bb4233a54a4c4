namespace Dinger
{
#if WINDOWS || XBOX
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (Dinger game = new Dinger())
            {
                game.Run();
            }
        }
    }
#endif
}
