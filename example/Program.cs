using System;
using System.Threading.Tasks;
using Android.App;

namespace BrimeRia.Example
{
    /// <summary>
    /// Starts the app as the Android host does, prints the screen, and then reads one command a
    /// line: tap TEXT, type NAME TEXT, scan CODE, camera CODE, back, quit. A dialog is printed and
    /// answered by the next line.
    /// </summary>
    public static class Program
    {
        public static async Task Main()
        {
            Host.WaitForAnswer = true;
            await Host.Start<MainApplication, MainActivity>();
            await Screen.Settle();
            Console.WriteLine(await Screen.Render());

            string? line;
            while ((line = Console.ReadLine()) != null)
            {
                if (Host.HasPendingDialog)
                {
                    Host.Answer(line);
                }
                else if (line.Trim() == "quit")
                {
                    break;
                }
                else
                {
                    try
                    {
                        await Screen.Command(line);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("! " + e.Message);
                    }
                }
                await Screen.Settle();
                if (!Host.HasPendingDialog)
                {
                    Console.WriteLine(await Screen.Render());
                }
            }
        }
    }
}
