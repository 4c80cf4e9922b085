// Stand-in for the terminal's barcode scanner device, which cannot be had here. It reads one
// barcode per line from standard input and raises OnScanCode on the thread that called Start,
// as the device's driver does.
using System;
using System.Threading;

namespace DradeZa
{
    public class Scanner
    {
        public delegate void OnScanCodeHandler(string barcode);
        public event OnScanCodeHandler OnScanCode;

        volatile bool running;

        public void Start()
        {
            var context = SynchronizationContext.Current ?? new SynchronizationContext();
            running = true;
            var reader = new Thread(delegate ()
            {
                string line;
                while (running && (line = Console.In.ReadLine()) != null)
                {
                    var barcode = line.Trim();
                    if (running && barcode.Length > 0 && OnScanCode != null)
                        context.Post(delegate { OnScanCode(barcode); }, null);
                }
            });
            reader.IsBackground = true;
            reader.Start();
        }

        public void Terminate()
        {
            running = false;
        }
    }
}
