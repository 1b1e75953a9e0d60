/*
 * Connects a KNmPidax client to the server named by the host and port arguments and logs in as the
 * user argument. It then prints the login answer and the server date. Only after a login code of 0
 * does it fetch records from the Users provider and run a count query. The client is disposed on
 * every exit path.
 */
using KNmPidaxBD;
using System;

// Plays the desktop COM client: Example.exe HOST PORT USER
class Program
{
    static int Main(string[] args)
    {
        var pidax = new KNmPidax();
        try
        {
            pidax.Set_Appserver(args[0], args[1]);
            int login = pidax.ProgramLogin(new object[] { args[2] }, out object loginOut, out string error);
            Console.WriteLine("Login: " + login + " " + error);
            Console.WriteLine("Server date: " + pidax.BuscarFechaServidor());
            // The server date is printed before this check, so it shows even when login fails; a
            // nonzero code becomes exit code 1.
            if (login != 0)
                return 1;

            object parameters = new object[] { args[2] };
            object ownerData = null;
            object records = pidax.AS_GetRecords("Users", 10, out int recsOut, 0, "SELECT * FROM USERS", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + records + " (" + recsOut + " records)");

            int sql = pidax.EjecutarSQL(new object[] { "SELECT COUNT(*) FROM USERS", args[2] }, out object rows, out string sqlError);
            Console.WriteLine("EjecutarSQL: " + sql + " " + string.Join(", ", (object[])rows) + sqlError);
            return 0;
        }
        finally
        {
            pidax.Dispose();
        }
    }
}
