/*
 * Holds the settings for one database connection: a name, database, host, optional port and
 * credentials, plus a flag saying whether the database already exists. Copies come from the copy
 * constructor or Clone. Equals compares the six connection values one by one, and IsSufficient
 * reports whether host, database, user name and password are all filled in.
 */
using System;

namespace LanvaVan.MelnoFen.Lib
{
	//--------------------------------------------------------------------------------------------------------------
	[Serializable]
	public class DatabaseConnectionInfo
	{
		//--------------------------------------------------------------------------------------------------------------
		#region - Private fields -
		private string _db;
		private string _host;
		private string _name;
		private string _password;
		/// <summary>
		/// Null means no port was given; IsSufficient does not require one.
		/// </summary>
		private ushort? _port;
		private string _userName;
		#endregion
		//--------------------------------------------------------------------------------------------------------------
		#region - Constructors -
        public DatabaseConnectionInfo(string name, string db, string host, ushort? port, string userName, string password)
		{
			_name = name;
			_db = db;
			_host = host;
			_port = port;
			_userName = userName;
			_password = password;
		}

		//--------------------------------------------------------------------------------------------------------------
		public DatabaseConnectionInfo(DatabaseConnectionInfo info)
		{
			// info must not be null. IsExistingDatabase is not copied, so the copy starts with it
			// false.
			_name = info.Name;
			_db = info.DataBase;
			_host = info.Host;
			_port = info.Port;
			_userName = info.UserName;
			_password = info.Password;
		}

		//--------------------------------------------------------------------------------------------------------------
		public DatabaseConnectionInfo()
		{
		}
		#endregion
		//--------------------------------------------------------------------------------------------------------------
		#region - Public properties -
		//--------------------------------------------------------------------------------------------------------------
		public string DataBase
		{
			get { return _db; }
			set { _db = value; }
		}
		//--------------------------------------------------------------------------------------------------------------
		public string Host
		{
			get { return _host; }
			set { _host = value; }
		}
		//--------------------------------------------------------------------------------------------------------------
		public bool IsExistingDatabase { get; set; }
		//--------------------------------------------------------------------------------------------------------------
		public bool IsSufficient
		{
			get
			{
				// Whitespace-only values count as missing. Name and Port are not needed, so host
				// "db1", database "main", user "u" and any password give true even with no port.
				return
					!string.IsNullOrWhiteSpace(Host) &&
					!string.IsNullOrWhiteSpace(DataBase) &&
					!string.IsNullOrWhiteSpace(UserName) &&
					!string.IsNullOrWhiteSpace(Password);
			}
		}
		//--------------------------------------------------------------------------------------------------------------
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		//--------------------------------------------------------------------------------------------------------------
		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}
		//--------------------------------------------------------------------------------------------------------------
		public ushort? Port
		{
			get { return _port; }
			set { _port = value; }
		}

		//--------------------------------------------------------------------------------------------------------------
		public string UserName
		{
			get { return _userName; }
			set { _userName = value; }
		}
		#endregion
		//--------------------------------------------------------------------------------------------------------------
		#region - Public methods -
		//--------------------------------------------------------------------------------------------------------------
		public DatabaseConnectionInfo Clone()
		{
			// Copies the same values as the copy constructor; IsExistingDatabase again stays false
			// in the result.
			return new DatabaseConnectionInfo(Name, DataBase, Host, Port, UserName, Password);
		}

		//--------------------------------------------------------------------------------------------------------------
		public bool Equals(DatabaseConnectionInfo info)
		{
			// - ALIAS ------------------------------------------------------------------------------------------------
			if (string.IsNullOrEmpty(info.Name) != string.IsNullOrEmpty(Name))
			{
				// This overload is chosen only when the argument is typed DatabaseConnectionInfo;
				// object.Equals is not overridden. info must be non-null, since its members are
				// read without a check.
				return false;
			}
			// The IsNullOrEmpty test above lets null and empty pass together, but this ordinal
			// comparison still tells them apart: a null Name against an empty Name returns false.
			// The same holds for every string field below.
			if (info.Name != Name)
			{
				return false;
			}

			// - DATABASE ---------------------------------------------------------------------------------------------
			if (string.IsNullOrEmpty(info.DataBase) != string.IsNullOrEmpty(DataBase))
			{
				return false;
			}
			if (info.DataBase != DataBase)
			{
				return false;
			}

			// - HOST -------------------------------------------------------------------------------------------------
			if (string.IsNullOrEmpty(info.Host) != string.IsNullOrEmpty(Host))
			{
				return false;
			}
			if (info.Host != Host)
			{
				return false;
			}

			// - PORT -------------------------------------------------------------------------------------------------
			if ((int?) info.Port != (int?) Port)
			{
				// Comparing as nullable ints makes two missing ports equal and a missing port
				// differ from any set one; for example, null against 5432 returns false.
				return false;
			}

			// - USER -------------------------------------------------------------------------------------------------
			if (string.IsNullOrEmpty(info.UserName) != string.IsNullOrEmpty(UserName))
			{
				return false;
			}
			if (info.UserName != UserName)
			{
				return false;
			}

			// - PASSWORD ---------------------------------------------------------------------------------------------
			if (string.IsNullOrEmpty(info.Password) != string.IsNullOrEmpty(Password))
			{
				return false;
			}
			// Compared exactly, case included.
			if (info.Password != Password)
			{
				return false;
			}

			// Reached only when all six values match; IsExistingDatabase is not compared.
			return true;
		}
		#endregion
	}
}
