// Stand-in for the Jet engine's JRO.JetEngine COM class, which only Windows has.
// CompactDatabase copies a Jet database to a new file: it reclaims no space and checks no password.
using System;
using System.IO;
using System.Text;

namespace JRO
{
    public class JetEngine
    {
        public void CompactDatabase( string SourceConnection, string DestConnection )
        {
            // Each argument is a connection string whose path stands last, after "data source=".
            Func<string, string> pathOf = s => s.Substring(s.LastIndexOf("data source=", StringComparison.OrdinalIgnoreCase) + 12);
            string sSource = pathOf(SourceConnection);
            byte[] data = File.ReadAllBytes(sSource);
            if (data.Length < 19 || Encoding.ASCII.GetString(data, 4, 15) != "Standard Jet DB")
                throw new InvalidDataException(sSource + " is not a Jet database");

            // CreateNew throws when the destination already exists.
            using (var output = new FileStream(pathOf(DestConnection), FileMode.CreateNew))
                output.Write(data, 0, data.Length);
        }
    }
}
