/*
 * Wraps a local data object created in the PHP constructor and forwards every database request to
 * it through dynamic call sites bound by method or field name. Construction must set the runtime
 * context before `__construct` runs, because `__construct` creates the data object and immediately
 * calls its `init` with a script of CREATE TABLE IF NOT EXISTS statements. `execute` routes a
 * non-array query to the object's `execute` and an array with a "table" key to `insert_json`.
 * `get_rows` and `get_row` decode the JSON text from `query_json` into PHP arrays.
 */
#pragma warning disable 109
using System;
using System.Runtime.CompilerServices;
using Pchp.Core;
using Pchp.Core.Dynamic;
using Pchp.Core.Utilities;
using Pchp.Library;
using ArrayItemChain = Pchp.Core.Dynamic.RuntimeChain.ArrayItem<Pchp.Core.Dynamic.RuntimeChain.ChainEnd>;


// PHP class construct\sql

namespace construct
{
	/// <summary>
	/// Represents PHP class construct\sql.
	/// </summary>
	[PhpType("construct\\sql", "sql.php")]
	public class SqlGateway
	{
		/// <summary>
		/// Every call site needs this context, so it is assigned before `__construct` runs.
		/// </summary>
		protected readonly Context/*!*/ RuntimeContext;

		#region __construct

		/// <summary>
		/// Constructs an instance of this class in the current context and calls the PHP constructor.
		/// </summary>
		[PhpHidden]
		public SqlGateway() : this(ContextExtensions.CurrentContext) { }
		
		/// <summary>
		/// Binds the instance to the given context and calls the PHP constructor.
		/// </summary>
		public SqlGateway(Context/*!*/ ctx) { RuntimeContext = ctx; __construct(); }
		/// <summary>
		/// Creates the local data store and its tables.
		/// </summary>
		public PhpValue __construct()
		{
			// Must come before the init call, which reads `local_data` as its target.
			this.local_data = PhpValue.FromClass(new noob_base_sharp.local_data());
			// Because of IF NOT EXISTS, each new instance can run this script again without
			// failing on tables that already exist.
			InitSite.Target(InitSite, local_data, RuntimeContext, "\n\t\t\tCREATE TABLE IF NOT EXISTS folders (\n                id INTEGER primary key AUTOINCREMENT,\n                name text\n            );\n\n\t\t\tCREATE TABLE IF NOT EXISTS movie_folder (\n                id INTEGER primary key AUTOINCREMENT,\n                movie_id INTEGER,\n                folder_id INTEGER\n            );\n\t\t\tCREATE TABLE IF NOT EXISTS preferences (\n                id INTEGER primary key AUTOINCREMENT,\n                tv_shows_location TEXT,\n                movies_location TEXT\n            );\n\t\t\tCREATE TABLE IF NOT EXISTS movies (\n                id INTEGER primary key AUTOINCREMENT,\n                movie_title TEXT,\n                filename TEXT,\n                filepath TEXT,\n                created DATETIME DEFAULT current_timestamp,\n                favorite BOOLEAN DEFAULT 0,\n                checked BOOLEAN DEFAULT 1,\n                year DATETIME,\n                genre integer,\n                deleted BOOLEAN DEFAULT 0\n            );\n\t\t\tCREATE TABLE IF NOT EXISTS queue (\n                id INTEGER primary key AUTOINCREMENT,\n                movie_id INTEGER\n            );\n\t\t\tCREATE TABLE IF NOT EXISTS watch_log (\n                id INTEGER primary key AUTOINCREMENT,\n                movie_id INTEGER,\n                created DATETIME DEFAULT current_timestamp\n            );\n            CREATE TABLE IF NOT EXISTS genres (\n            \tid INTEGER primary key autoincrement,\n            \tname TEXT,\n                checked BOOLEAN DEFAULT 1\n            );\n            CREATE TABLE IF NOT EXISTS settings (\n            \tid INTEGER primary key autoincrement,\n            \tproperty TEXT,\n            \tvalue TEXT\n            );\n\t\t");
			return PhpValue.Null;
		}

		#endregion

		#region Functions

		// public methods
		public virtual PhpValue get_numrand() { return RandomSite.Target(RandomSite, local_data, RuntimeContext).GetValue().DeepCopy(); }
		/// <summary>
		/// A non-array query goes straight to the data object. An array is handled only if it has a
		/// "table" key; any other array returns null.
		/// </summary>
		public virtual PhpValue execute(PhpValue query)
		{
			if (Variables.is_array(query))
			{
				if (Operators.offsetExists(query, (PhpValue)"table"))
				{
					// The "values" item is encoded with default options and a depth of 512. If
					// `json_encode` returns null, false is passed on in its place.
					string json = JsonSerialization.json_encode(RuntimeContext, Operators.GetItemValue(query, (PhpValue)"values", false), default(JsonSerialization.JsonEncodeOptions), 512L);
					// The query is passed by reference together with a chain keyed "table", so the
					// site binds `query["table"]` as the table argument, next to the JSON text.
					return InsertJsonSite.Target(InsertJsonSite, local_data, RuntimeContext, json != null ? (PhpValue)json : PhpValue.False, ref query, new ArrayItemChain { Key = (PhpValue)"table" });
				}
			}
			else
			{
				return ExecuteSite.Target(ExecuteSite, local_data, RuntimeContext, ref query);
			}
			return PhpValue.Null;
		}
		/// <summary>
		/// `type` is not used. The JSON returned by `query_json` is decoded with the associative
		/// flag set, so objects become PHP arrays, and the result is deep-copied.
		/// </summary>
		public virtual PhpValue get_rows(PhpValue query, PhpValue type = new PhpValue()) { return JsonSerialization.json_decode(RuntimeContext, QueryJsonSite.Target(QueryJsonSite, local_data, RuntimeContext, ref query), true, 512, default(JsonSerialization.JsonDecodeOptions)).DeepCopy(); }
		/// <summary>
		/// Runs the full `get_rows` query and keeps only element 0. For example, two decoded rows
		/// give the first one, and zero rows give null.
		/// </summary>
		public virtual PhpValue get_row(PhpValue query, PhpValue type = new PhpValue()) { var rows = get_rows(query, type); return (Variables.count(rows) > 0L) ? Operators.GetItemValue(rows, (PhpValue)0L, false).GetValue().DeepCopy() : PhpValue.Null; }
		public virtual PhpValue table_columns(PhpValue table) { return PhpValue.Null; }

		#endregion

        #region Fields and properties

        internal PhpArray Rows;
        /// <summary>
        /// Holds the object created in `__construct`. The call sites below use it as their target.
        /// </summary>
        private PhpValue local_data;

        /// <summary>
        /// The call sites are static and shared by all instances. Each one resolves its member by
        /// name at run time, with `SqlGateway` as the calling type.
        /// </summary>
        private static readonly CallSite<Action<CallSite, PhpValue, Context, string>> InitSite = CallSite<Action<CallSite, PhpValue, Context, string>>.Create(BinderFactory.InstanceFunction("init", typeof(SqlGateway).TypeHandle, typeof(void).TypeHandle));
        /// <summary>
        /// A field read, not a method call. `get_numrand` returns a deep copy of the `random` field
        /// of the data object.
        /// </summary>
        private static readonly CallSite<Func<CallSite, PhpValue, Context, PhpValue>> RandomSite = CallSite<Func<CallSite, PhpValue, Context, PhpValue>>.Create(BinderFactory.GetField("random", typeof(SqlGateway).TypeHandle, typeof(PhpValue).TypeHandle, Pchp.CodeAnalysis.Semantics.AccessMask.Read));
        private static readonly CallSite<RefFunc6LastRef<CallSite, PhpValue, Context, PhpValue, PhpValue, ArrayItemChain, PhpValue>> InsertJsonSite = CallSite<RefFunc6LastRef<CallSite, PhpValue, Context, PhpValue, PhpValue, ArrayItemChain, PhpValue>>.Create(BinderFactory.InstanceFunction("insert_json", typeof(SqlGateway).TypeHandle, typeof(PhpValue).TypeHandle));
        private static readonly CallSite<RefFunc4<CallSite, PhpValue, Context, PhpValue, PhpValue>> ExecuteSite = CallSite<RefFunc4<CallSite, PhpValue, Context, PhpValue, PhpValue>>.Create(BinderFactory.InstanceFunction("execute", typeof(SqlGateway).TypeHandle, typeof(PhpValue).TypeHandle));
        private static readonly CallSite<RefFunc4<CallSite, PhpValue, Context, PhpValue, PhpString>> QueryJsonSite = CallSite<RefFunc4<CallSite, PhpValue, Context, PhpValue, PhpString>>.Create(BinderFactory.InstanceFunction("query_json", typeof(SqlGateway).TypeHandle, typeof(PhpString).TypeHandle));

        #endregion
    }
}
