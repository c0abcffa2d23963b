// Stand-in for the VALRELIO platform (not the platform's own code): database access, session and organisation.
using System;
using System.Configuration;
using System.Data;
using Mono.Data.Sqlite;
using VALRELIO.Org.DataService.Entities;

namespace VALRELIO.Runtime.DataService
{
    public enum GSqlConnectionState
    {
        Closed,
        Open
    }

    /// <summary>One connection to a SQLite database.</summary>
    public class GSqlDataAccess
    {
        private readonly SqliteConnection connection;

        internal GSqlDataAccess(string connectionString)
        {
            connection = new SqliteConnection(connectionString);
        }

        public GSqlConnectionState ConnState
        {
            get { return connection.State == ConnectionState.Open ? GSqlConnectionState.Open : GSqlConnectionState.Closed; }
        }

        public void OpenDatabase()
        {
            connection.Open();
        }

        public void CloseDatabase()
        {
            connection.Close();
        }

        public int ExecuteNonQuery(string sql)
        {
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                return command.ExecuteNonQuery();
            }
        }

        public IDataReader SelectReader(string sql)
        {
            return new SqliteCommand(sql, connection).ExecuteReader();
        }
    }

    public static class GSqlDataAccessFactory
    {
        /// <summary>Opens the connection string of that name from the configuration file.</summary>
        public static GSqlDataAccess GetDataAccess(string dataSourceName)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[dataSourceName];
            if (settings == null)
            {
                throw new ArgumentException("No connection string named " + dataSourceName);
            }
            return new GSqlDataAccess(settings.ConnectionString);
        }
    }
}

namespace VALRELIO.Org.DataService.Entities
{
    public class UserRelationInfo
    {
    }
}

namespace VALRELIO.Services.Identification
{
    /// <summary>The signed-in user; the host (or a test) sets Current.</summary>
    public class SessionContext
    {
        public static SessionContext Current { get; set; }

        public string UserID { get; set; }

        public UserOrgContext UserOrgContext { get; set; }
    }

    public class UserOrgContext
    {
        public UserRelationInfo OrgInfo { get; set; }
    }
}
