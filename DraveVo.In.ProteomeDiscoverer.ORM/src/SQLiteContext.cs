/*
 * Base data context over a read-only SQLite connection opened at construction, with helpers to
 * create commands and to read whole tables, optionally natural-joined with others. The
 * cancellation token given at construction is only exposed through IsActive, which derived loops
 * poll; it is not passed to any command.
 */
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Data.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DraveVo.In.ProteomeDiscoverer.ORM;

public class SQLiteContext : DataContext
{
   private readonly CancellationToken token;

   protected log4net.ILog Logger { get; }
   protected bool IsActive => !token.IsCancellationRequested;

   public SQLiteContext(string fileName, CancellationToken token = default)
      : base(CreateConnection(fileName))
   {
      this.token = token;
      Logger = log4net.LogManager.GetLogger(GetType());
   }

   public DbCommand CreateCommand(string commandText)
   {
      var command = Connection.CreateCommand();
      command.CommandText = commandText;
      return command;
   }

   /// <summary>
   /// Names are inserted into the SQL as they are, and blank or null join names are skipped. For
   /// example, ReadTable("A", "", "B") runs "SELECT * FROM A NATURAL JOIN B".
   /// </summary>
   public IDataReader ReadTable(string tableName, params string[] naturalJoins)
   {
      var commandText = new System.Text.StringBuilder($"SELECT * FROM {tableName}");
      foreach (var joinedTable in naturalJoins.Where(n => !string.IsNullOrWhiteSpace(n)))
         commandText.Append($" NATURAL JOIN {joinedTable}");

      // Disposing the command while its reader is open leaves the command to the reader, which
      // disposes it when it is closed.
      using var command = CreateCommand(commandText.ToString());
      return command.ExecuteReader();
   }

   /// <summary>
   /// Builds the same SQL as ReadTable but runs the query asynchronously.
   /// </summary>
   public async Task<IDataReader> ReadTableAsync(string tableName, params string[] naturalJoins)
   {
      var commandText = new System.Text.StringBuilder($"SELECT * FROM {tableName}");
      foreach (var joinedTable in naturalJoins.Where(n => !string.IsNullOrWhiteSpace(n)))
         commandText.Append($" NATURAL JOIN {joinedTable}");

      var command = CreateCommand(commandText.ToString());
      return await command.ExecuteReaderAsync();
   }

   /// <summary>
   /// The Ticks format makes date and time values use tick counts, and ReadOnly blocks writes to
   /// the file. OpenAndReturn hands back the connection already opened.
   /// </summary>
   private static SQLiteConnection CreateConnection(string fileName)
   {
      var connectionString = new SQLiteConnectionStringBuilder
      {
         DataSource = fileName,
         DateTimeFormat = SQLiteDateFormats.Ticks,
         ReadOnly = true
      };
      return new SQLiteConnection(connectionString.ConnectionString).OpenAndReturn();
   }
}
