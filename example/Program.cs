// Does the COM client's part: mono Example.exe <host> <port> <user> <password>
using System;
using KAcSprocBD;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            KAcSproc sproc = new KAcSproc();
            // Host and port go in as strings and must be set before the login and the calls that
            // follow it.
            sproc.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            // Arguments three and four are the user and password; any result other than 0 means a
            // refused login, with the reason in error, so the client releases the object and
            // stops.
            int login = sproc.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);
            if (login != 0)
            {
                sproc.Dispose();
                return;
            }

            int errorCount;
            object ownerData = "";
            sproc.AS_ApplyUpdates("clientes", new object[] { "Ana", "Luis" }, 0, out errorCount, ref ownerData);

            int recsOut;
            object parameters = DBNull.Value;
            // A Count of -1 asks for every row, and the answer is cast to object[] so it can be
            // printed.
            object[] rows = (object[])sproc.AS_GetRecords("clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + string.Join(", ", rows) + " (" + recsOut + ")");

            Console.WriteLine("BuscarFechaServidor: " + sproc.BuscarFechaServidor());

            int result = sproc.EjecutarSQL(new object[] { "SELECT * FROM clientes" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + result + " " + string.Join(", ", (object[])dataOut) + " " + error);

            sproc.Dispose();
        }
    }
}
