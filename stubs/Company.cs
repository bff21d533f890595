// Stand-in for Sage 50 Accounts, which runs only on Windows: a company is a folder, its logins the
// "user password" lines of users.txt in it, and each ledger one file there, read and written whole.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace Sage50StandIn
{
    public class Company
    {
        private static readonly DataContractSerializer _serializer = new DataContractSerializer(typeof(List<Dictionary<string, string>>));
        private readonly string _folder;

        public Company(string folder, string userName, string password)
        {
            if (!Directory.Exists(folder))
                throw new Exception("Unknown company: " + folder);
            if (!File.ReadAllLines(Path.Combine(folder, "users.txt")).Contains(userName + " " + password))
                throw new Exception("Wrong user name or password");
            _folder = folder;
        }

        public List<Dictionary<string, string>> Read(string ledger)
        {
            var file = Path.Combine(_folder, ledger + ".xml");
            if (!File.Exists(file))
                return new List<Dictionary<string, string>>();
            using (var stream = File.OpenRead(file))
                return (List<Dictionary<string, string>>)_serializer.ReadObject(stream);
        }

        public void Write(string ledger, List<Dictionary<string, string>> records)
        {
            using (var stream = File.Create(Path.Combine(_folder, ledger + ".xml")))
                _serializer.WriteObject(stream, records);
        }
    }
}
