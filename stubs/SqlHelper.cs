// Stand-in for Microsoft.ApplicationBlocks.Data.SqlHelper (Microsoft's Data Access Application
// Block), which no package registry here serves. It holds only the members that DbTool calls,
// written from those callers, over the real System.Data.SqlClient.
using System;
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.ApplicationBlocks.Data
{
	public sealed class SqlHelper
	{
		private SqlHelper()
		{
		}

		/// <summary>
		/// Builds the command on an open connection. An input parameter whose Value is null goes
		/// to the server as DBNull.
		/// </summary>
		private static SqlCommand PrepareCommand(SqlConnection connection, CommandType commandType, string commandText, SqlParameter[] commandParameters)
		{
			SqlCommand command = new SqlCommand(commandText, connection);
			command.CommandType = commandType;
			if (commandParameters != null)
			{
				foreach (SqlParameter parameter in commandParameters)
				{
					if ((parameter.Direction == ParameterDirection.Input || parameter.Direction == ParameterDirection.InputOutput) && parameter.Value == null)
					{
						parameter.Value = DBNull.Value;
					}
					command.Parameters.Add(parameter);
				}
			}
			return command;
		}

		/// <summary>
		/// Runs the command on its own connection. Output and return values are in the parameters
		/// afterwards, and the parameters are released so that the caller can pass them again.
		/// </summary>
		public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				SqlCommand command = PrepareCommand(connection, commandType, commandText, commandParameters);
				int result = command.ExecuteNonQuery();
				command.Parameters.Clear();
				return result;
			}
		}

		/// <summary>
		/// Returns the first column of the first row, or null when there is no row.
		/// </summary>
		public static object ExecuteScalar(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			using (SqlConnection connection = new SqlConnection(connectionString))
			{
				connection.Open();
				SqlCommand command = PrepareCommand(connection, commandType, commandText, commandParameters);
				object result = command.ExecuteScalar();
				command.Parameters.Clear();
				return result;
			}
		}

		/// <summary>
		/// The reader owns its connection: closing the reader closes the connection.
		/// </summary>
		public static SqlDataReader ExecuteReader(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			SqlConnection connection = new SqlConnection(connectionString);
			try
			{
				connection.Open();
				SqlCommand command = PrepareCommand(connection, commandType, commandText, commandParameters);
				return command.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch
			{
				connection.Close();
				throw;
			}
		}
	}
}
