// Example of Back end: makes a few DAOs with the connection string given, as a caller does, and
// prints what they return.
// Usage: dotnet run --project example -- "Data Source=127.0.0.1,14330;User ID=sa;Password=x"
using System;
using System.Data;
using CommonData;
using SystemDao;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The connection string is the only argument; if none is given, args[0] throws
            // IndexOutOfRangeException.
            string connStr = args[0];

            MUserInfo users = new MUserInfo(connStr);
            WorkParameters user = new WorkParameters();
            user.SetParam("UserName", "zhang");
            user.SetParam("UserFullName", "Zhang Wei");
            user.SetParam("Password", "secret");
            user.SetParam("CreateUser", "admin");
            // Add runs only when CheckExists returns false for these values, so a second run on
            // the same database leaves the first row alone.
            if (!users.CheckExists(user)) users.Add(user);
            // Login reads a DataTable, built by Credentials, not WorkParameters.
            Console.WriteLine("login zhang/secret: " + users.Login(Credentials("zhang", "secret")));
            Console.WriteLine("login zhang/wrong:  " + users.Login(Credentials("zhang", "wrong")));

            MModule modules = new MModule(connStr);
            string root = "6f1c2a52-0c39-4d4e-9a0e-5b7d1f3e8a01";
            WorkParameters module = new WorkParameters();
            module.SetParam("GUID", root);
            // Delete runs with only GUID set, before the other values are put into the same
            // WorkParameters.
            modules.Delete(module);
            module.SetParam("ModuleName", "System");
            module.SetParam("ModuleNumber", "01");
            module.SetParam("ModuleType", "0");
            modules.Add(module);
            // The child reuses this WorkParameters, so values not set again, such as ModuleType
            // "0", carry over from the root.
            module.SetParam("GUID", "6f1c2a52-0c39-4d4e-9a0e-5b7d1f3e8a02");
            module.SetParam("ModuleName", "Users");
            module.SetParam("ModuleNumber", "0101");
            // ParentID ties this row to the root GUID, so BuildTree can place it under System.
            module.SetParam("ParentID", root);
            modules.Add(module);
            Console.WriteLine("module tree:");
            foreach (DataRow row in modules.BuildTree("--").Rows)
            {
                Console.WriteLine("  " + row["ModuleNumber"] + " " + row["ModuleName"]);
            }
        }

        /// <summary>
        /// Builds a one-row table with UserName and Password columns, holding the given pair.
        /// </summary>
        private static DataTable Credentials(string userName, string password)
        {
            DataTable table = new DataTable();
            table.Columns.Add("UserName");
            table.Columns.Add("Password");
            table.Rows.Add(userName, password);
            return table;
        }
    }
}
