/*
 * Normalizes an array of column values into a `{values, table}` pair that is stored in `output`
 * and read back with `GetOutput`. `generate` removes an "id" of "-1" and picks the table name,
 * from the argument, a stored value, or the caller's function name plus "s". When an `sql` object
 * has been set, it reads that table's columns and fills in `user_id`, `created` and `modified`,
 * hashes `password`, and drops "_id" fields set to "-1". The order of calls matters: `Create`
 * builds the instance with null values, so `generate` is skipped, and only then sets `sql`, `db`
 * and `user_id` for later `generate` calls. String values can be passed through callbacks
 * registered with `set_callback`.
 */
#pragma warning disable 109
using System.Runtime.CompilerServices;
using Pchp.Core;
using Pchp.Core.Dynamic;
using Pchp.Core.Utilities;
using Pchp.Library;


// PHP class construct\statement

namespace construct
{
	/// <summary>
	/// Represents PHP class construct\statement.
	/// </summary>
	[PhpType("construct\\statement", "statement.php")]
	public class statement
	{
		protected readonly Context/*!*/ runtimeContext;

		#region __construct

		/// <summary>
		/// Constructs an instance of this class in the current context and calls the PHP constructor.
		/// </summary>
		[PhpHidden]
		public statement(PhpValue values = new PhpValue(), PhpValue type = new PhpValue(), PhpValue table = new PhpValue()) : this(ContextExtensions.CurrentContext, values, type, table) { }
		
		/// <summary>
		/// Binds the instance to the given context and calls the PHP constructor.
		/// </summary>
		public statement(Context/*!*/ ctx, PhpValue values = new PhpValue(), PhpValue type = new PhpValue(), PhpValue table = new PhpValue()) { runtimeContext = ctx; __construct(values, type, table); }

		#endregion

		#region Functions

		// public methods
		public virtual PhpValue encaps_string(PhpValue s) { return s.DeepCopy(); }
		/// <summary>
		/// Keys ending in "_id", or equal to "id", pass through unchanged. For "movie_id", `strpos`
		/// finds "_id" at 5 and the length is 8, and 8 - 3 = 5, so it matches. For "a_id_id", the
		/// first match is at 1, not 4, so it does not match.
		/// </summary>
		private PhpValue value(PhpValue key, PhpValue v)
        {
			int idPosition = Strings.strpos(key.AsString(runtimeContext), (PhpValue)"_id", 0);
			if ((idPosition >= 0 && idPosition == StringsCore.strlen(Convert.ToPhpString(key, runtimeContext)) - 3) || key == "id")
			{
				return v.DeepCopy();
			}
			else if (Comparison.Ceq(Variables.gettype(v), "string") && v != "NULL" && v != "CURRENT_TIMESTAMP")
			{
				// `stripcslashes` runs only when at least one callback is registered.
				if (Variables.count(value_callback) > 0L)
				{
					v = (PhpValue)Strings.stripcslashes(runtimeContext, v.AsString(runtimeContext));
				}
				// The callbacks run in the order they were added, and each one receives the
				// previous callback's output.
				using (var callbacks = Operators.GetForeachEnumerator(value_callback, false, typeof(statement).TypeHandle))
				{
					while (callbacks.MoveNext())
					{
						PhpValue callback = callbacks.CurrentValue.GetValue();
						v = Convert.AsCallable(callback, typeof(statement).TypeHandle, this).Invoke(runtimeContext, v);
					}
				}
				return encaps_string(v);
			}
			else
			{
				// Non-string values and the literal strings "NULL" and "CURRENT_TIMESTAMP" are
				// returned without callbacks or escaping.
				return v.DeepCopy();
			}
        }

        public PhpValue __construct(PhpValue values = new PhpValue(), PhpValue type = new PhpValue(), PhpValue table = new PhpValue())
        {
            // Null values skip generation entirely, which is what lets `Create` build an empty
            // instance. Otherwise `escape` and `allow_null` are both false.
            if (!Comparison.CeqNull(values))
            {
                generate(PhpValue.EnsureAlias(ref values), table, type, false, false);
            }
            return PhpValue.Null;
        }

        public virtual PhpValue set_user_id(PhpValue user_id) { this.user_id = user_id.DeepCopy(); return PhpValue.Null; }
        /// <summary>
        /// `sql` is assigned after construction, so the column pass in `generate` applies only to
        /// later calls.
        /// </summary>
        static public statement Create(Context ctx, PhpValue sql, PhpValue db, PhpValue user_id) { var obj = new statement(ctx, PhpValue.Null, PhpValue.Null, PhpValue.Null); obj.Set(sql, db, user_id); return obj; }
        public virtual PhpValue Set(PhpValue sql, PhpValue db, PhpValue user_id) { this.sql = sql.DeepCopy(); this.db = db.DeepCopy(); this.user_id = user_id.DeepCopy(); return PhpValue.Null; }
        /// <summary>
        /// `value_callback` becomes an array on first use, and each call appends one callable.
        /// </summary>
        public virtual PhpValue set_callback(PhpValue callback) { PhpValue.EnsureArray(ref this.value_callback).AddValue(callback.DeepCopy()); return PhpValue.Null; }
        public virtual PhpValue generate(PhpAlias values, PhpValue table = new PhpValue(), PhpValue type = new PhpValue(), PhpValue escape = new PhpValue(), PhpValue allow_null = new PhpValue())
        {
            // An "id" of "-1" means a new row, so the key is removed from the caller's array,
            // which is passed as an alias.
            if (Operators.offsetExists(values, (PhpValue)"id") == true)
            {
                if (Operators.GetItemValue(values.Value, (PhpValue)"id", false) == "-1")
                {
                    var current = values.Value;
                    (Operators.GetArrayAccess(ref current) ?? PhpArray.Empty).RemoveKey((PhpValue)"id");
                }
            }

            // Snapshot taken after the id is removed but before defaults are added. The checks
            // below test this copy, so they see only the keys the caller supplied.
            PhpValue fields = values.Value.DeepCopy();


            // A non-null table argument replaces the stored table, which then persists for later
            // calls that pass none.
            if (!StrictComparison.CeqNull(table))
            {
                this.table = table.DeepCopy();
            }

            if (Operators.IsSet(this.table) == false)
            {
                // Frame 1 of the backtrace is the function that called `generate`. A caller named
                // "folder" gives the table "folders".
                var trace = (PhpValue)Errors.debug_backtrace(0, 0);
                table = Operators.GetItemValue(Operators.GetItemValue(trace, (PhpValue)1L, false), (PhpValue)"function", false).AsString(runtimeContext) + "s";
            }
            else
            {
                table = this.table.GetValue().DeepCopy();
            }

            this.escape = escape.DeepCopy();
            // Columns are looked up only when an `sql` object has been set. Without one, no
            // defaults, hashing or "_id" removal happen.
            if (Operators.IsSet(this.sql))
            {
                // For "db.movies", `explode` gives ["db", "movies"] and element 1, "movies", is
                // kept. For "a.b.c", the result is "b".
                if (Strings.strpos(table.AsString(runtimeContext), (PhpValue)".", 0) >= 0)
                {
                    // maybe a database prefix in the table

                    var parts = Strings.explode(".", table.AsString(runtimeContext), int.MaxValue);

                    table = Operators.GetItemValue(parts != null ? (PhpValue)parts : PhpValue.False, (PhpValue)1L, false).GetValue().DeepCopy();
                }



                // `table_columns` is called on the `sql` object with the table by reference. Each
                // element is compared as a column name.
                using (var columns = Operators.GetForeachEnumerator(TableColumnsSite.Target(TableColumnsSite, this.sql, runtimeContext, ref table), false, typeof(statement).TypeHandle))
                {
                    while (columns.MoveNext())
                    {
                        var row = columns.CurrentValue.GetValue();
                        if (row == "id")
                        {
                            has_primary_id = true;
                        }

                        // `user_id` is injected only for new rows (no "id" given), when the
                        // instance's `user_id` is not -1 and the values lack `user_id` or hold
                        // "-1".
                        if (row == "user_id" && !(Operators.offsetExists(fields, (PhpValue)"id")))
                        {
                            if (user_id != (PhpValue)(-1L) && (!(Operators.offsetExists(values, (PhpValue)"user_id")) || Operators.GetItemValue(values.Value, (PhpValue)"user_id", false) == "-1"))
                            {
                                values.EnsureArray().SetItemValue(new IntStringKey("user_id"), user_id.GetValue().DeepCopy());
                            }
                        }
                        else if (row == "created" && !(Operators.offsetExists(fields, (PhpValue)"created")))
                        {
                            if (!(Operators.offsetExists(fields, (PhpValue)"id")))
                            {
                                // The literal "CURRENT_TIMESTAMP" string is also one that `value`
                                // leaves unescaped.
                                values.EnsureArray().SetItemValue(new IntStringKey("created"), (PhpValue)"CURRENT_TIMESTAMP");
                            }
                        }
                        else if (row == "modified")
                        {
                            // Unlike `created`, `modified` is added whether or not an id is
                            // present, so updates also receive it.
                            if (!(Operators.offsetExists(fields, (PhpValue)"modified")))
                            {
                                values.EnsureArray().SetItemValue(new IntStringKey("modified"), (PhpValue)"CURRENT_TIMESTAMP");
                            }
                        }
                        else if (row == "password" && Operators.offsetExists(values, (PhpValue)"password"))
                        {
                            // The constant is looked up as `construct\PASSWORD_DEFAULT` with a
                            // fallback to the global `PASSWORD_DEFAULT`, and the shared slot
                            // caches the lookup.
                            values.EnsureArray().SetItemValue(new IntStringKey("password"), Strings.password_hash(Operators.GetItemValue(values.Value, (PhpValue)"password", false).AsString(runtimeContext), Operators.ReadConstant(runtimeContext, "construct\\PASSWORD_DEFAULT", ref ConstantCache.LookupSlot, "PASSWORD_DEFAULT"), (PhpArray)null));
                        }
                        else
                        {
                            int idPosition = Strings.strpos(row.AsString(runtimeContext), (PhpValue)"_id", 0);
                            // Same suffix test as in `value`: a foreign-key column whose supplied
                            // value is "-1".
                            if (idPosition >= 0 && idPosition == StringsCore.strlen(Convert.ToPhpString(row, runtimeContext)) - 3 && Operators.offsetExists(values, row) && Operators.GetItemValue(values.Value, row, false) == "-1")
                            {
                                // The key is removed only when `allow_null` equals false, which is
                                // what `__construct` passes.
                                if (allow_null == (PhpValue)false)
                                {
                                    var current = values.Value;
                                    (Operators.GetArrayAccess(ref current) ?? PhpArray.Empty).RemoveKey(row);
                                }
                            }
                        }
                    }
                }
            }


            // "PHPSESSID" and "action" are removed whether or not a column pass ran.
            if (Operators.offsetExists(values, (PhpValue)"PHPSESSID"))
            {
                var current = values.Value;
                (Operators.GetArrayAccess(ref current) ?? PhpArray.Empty).RemoveKey((PhpValue)"PHPSESSID");
            }
            if (Operators.offsetExists(values, (PhpValue)"action"))
            {
                var current = values.Value;
                (Operators.GetArrayAccess(ref current) ?? PhpArray.Empty).RemoveKey((PhpValue)"action");
            }

            var result = new PhpArray(2);
            // `values` is read after all additions and removals, while `table` holds the resolved
            // name, without any database prefix.
            result.Add("values", values.Value.DeepCopy());
            result.Add("table", table.GetValue().DeepCopy());
            this.output = (PhpValue)result.DeepCopy();
            return PhpValue.Null;
        }

        public virtual PhpValue update(PhpValue values) { return PhpValue.Null; }
        /// <summary>
        /// Returns a deep copy, so changes made by the caller do not reach the stored output.
        /// </summary>
        public virtual PhpValue GetOutput() { return output.GetValue().DeepCopy(); }

        #endregion

        #region Fields and properties

        internal PhpArray Options;
        private PhpValue type = default;
        private PhpValue output;
        private PhpValue table;
        private PhpValue sql;
        private PhpValue db;
        private PhpValue user_id;
        private PhpValue escape;
        /// <summary>
        /// Null until `set_callback` is first called.
        /// </summary>
        private PhpValue value_callback;
        private PhpValue database_prefix;
        private PhpValue has_primary_id = false;

        /// <summary>
        /// Static and shared by all instances. It resolves `table_columns` on whatever object is
        /// stored in `sql`.
        /// </summary>
        private static readonly CallSite<RefFunc4<CallSite, PhpValue, Context, PhpValue, PhpValue>> TableColumnsSite = CallSite<RefFunc4<CallSite, PhpValue, Context, PhpValue, PhpValue>>.Create(BinderFactory.InstanceFunction("table_columns", typeof(statement).TypeHandle, typeof(PhpValue).TypeHandle));

        #endregion
    }
}
