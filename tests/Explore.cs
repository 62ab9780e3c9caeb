using System.IO;
using Xunit;
namespace NorvoNix.Tests
{
    public class Explore
    {
        [Fact]
        public void Run()
        {
            if (!File.Exists("/tmp/explore.txt")) return;
            using var p = new Phone();
            var log = new StringWriter();
            log.Write(p.Screen);
            try {
            foreach (var raw in File.ReadAllLines("/tmp/explore.txt"))
            {
                var l = raw.Replace("$OTP", p.Bank.LastOtp(Phone.Tel) ?? "");
                string s;
                if (l.StartsWith("tap ")) s = p.Tap(l.Substring(4));
                else if (l.StartsWith("type ")) { var parts = l.Substring(5).Split('='); s = p.Type(parts[0], parts[1]); }
                else s = p.Send(l);
                log.WriteLine("######## " + l); log.Write(s);
            }
            } catch (System.Exception e) { log.WriteLine("EXC " + e.Message); }
            File.WriteAllText("/tmp/explore.out", log.ToString());
        }
    }
}
