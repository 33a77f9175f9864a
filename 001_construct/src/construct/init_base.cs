/*
 * Exposes a movie library's operations as PHP-style methods over a SQL database, and dispatches
 * JSON messages to them by name. A message batch enters through receive_messages, which uses
 * call_method to invoke the method named by each message's action. Most writes pass an array of
 * column values to the shared statement builder with a table name, then run its output through the
 * shared SQL gateway. Queue methods rebuild, shuffle or export the queue. Named callbacks
 * registered with set_callback let the caller react to run_callback and generate_playlist_queue.
 */
using Pchp.Core;
using Pchp.Core.Utilities;
using Pchp.Library;
using System;
using System.Diagnostics;
namespace construct
{
    [PhpType("construct\\init_base", "init_base.php")]
    public class init_base
    {
        /// <summary>
        /// Creates the instance with the current context.
        /// </summary>
        [PhpHidden]
        public init_base() : this(ContextExtensions.CurrentContext) { }
        /// <summary>
        /// Set by the constructor before __construct runs, because __construct hands it to the
        /// gateway and statement builder.
        /// </summary>
        protected readonly Context context;
        internal PhpArray table;
        /// <summary>
        /// Runs all queries. The gateway is also the source of the random number object used by the
        /// queue and list shuffles.
        /// </summary>
        SqlGateway sql;
        /// <summary>
        /// Shared builder reused by every write. Each caller runs generate and then GetOutput
        /// straight away, so one method's output is never mixed with another's.
        /// </summary>
        statement statement;
        noob_base_sharp.dates dates;
        /// <summary>
        /// Starts as PHP null. set_callback turns it into an array keyed by callback name on its
        /// first call.
        /// </summary>
        PhpValue callbacks;
        public init_base(Context ctx)
        {
            this.context = ctx;
            // Runs __construct here so that the gateway, statement and dates fields exist before
            // any method is called through this constructor.
            __construct();
        }
        public PhpValue __construct()
        {
            this.sql = new SqlGateway(context);
            // The builder is created with null arguments and then bound to the gateway by Set, so
            // it must be created after sql is assigned.
            this.statement = new statement(context, PhpValue.Null, PhpValue.Null, PhpValue.Null);
            this.statement.Set(PhpValue.FromClass(this.sql), "", 1L);
            this.dates = new noob_base_sharp.dates();
            return PhpValue.Null;
        }

        /// <summary>
        /// Register callback with name using $name.
        /// </summary>
        /// <param name="callback">The callback to be called when the event is triggered.</param>
        /// <param name="name">The name of the callback.</param>
        public virtual void set_callback(Delegate callback, PhpValue name)
        {
            // Rejects a null delegate as argument 1 before anything is stored, so the array never
            // holds a null entry.
            PhpException.ThrowIfArgumentNull(callback, 1);
            // Registering the same name twice replaces the earlier callback.
            PhpValue.EnsureArray(ref this.callbacks).SetItemValue(name, PhpValue.FromClass(callback));
        }

        /// <summary>
        /// Call a specific callback based on the given name
        /// </summary>
        /// <param name="v">Contains a string with the name of the callback</param>
        public virtual PhpValue run_callback(PhpValue v)
        {
            // Reads the callback name from the message's "name" key, then looks that name up in
            // the registered callbacks.
            var callback = Operators.GetItemValue(this.callbacks, Operators.GetItemValue(v, "name", false), false);
            // The callback is called with no arguments and its return value is dropped. The method
            // always returns null.
            Pchp.Core.Convert.AsCallable(callback, typeof(init_base).TypeHandle, this).Invoke(context, Array.Empty<PhpValue>());
            return PhpValue.Null;
        }

        /// <summary>
        /// Shuffles the queue by drawing its movies out one at a time in random order, then
        /// emptying the queue and adding them back in that order.
        /// </summary>
        public virtual PhpValue randomise_queue(PhpValue v = default)
        {
            var queued = this.queue();
            var list = PhpArray.NewEmpty();
            // while the queue is not empty pull a random row out into order.
            while (Variables.count(queued) > 0)
            {
                // Each pass asks the gateway for a fresh random number object.
                PhpValue randomizer = this.sql.get_numrand();
                // Asks for one value between 0 and count-1 and takes element 0 as the index. With
                // 4 queued rows the index lies in 0..3.
                var index = (long)Operators.GetItemValue(call_method(randomizer, "get_values", 0L, (PhpValue)PhpNumber.Sub(Variables.count(queued), 1L), 1L), 0L, false);
                // Splices one row out at the random index and takes it as the drawn movie.
                PhpArray removed = Pchp.Library.Standard.Arrays.array_splice(StrictConvert.ToArray(queued), (int)index, 1L, PhpValue.Null);
                var picked = removed?[0L] ?? PhpValue.Null;
                // Deep copy, so the drawn row stays the same after the queue array is changed.
                list.Add(picked.GetValue().DeepCopy());
            }
            // clear the queue.
            this.clear_queue();
            // re-enter the randomised version back into the queue.
            foreach (var item in list)
            {
                var movie = item.Value.GetValue();
                // Only the movie's id is re-added, under the column name movie_id that
                // add_to_queue and the queue table use.
                add_to_queue((PhpValue)new PhpArray(1) { { "movie_id", Operators.GetItemValue(movie, "id", false).GetValue().DeepCopy() } });
            }
            return PhpValue.Null;
        }

        /// <summary>
        /// returns a list of random index values.
        /// </summary>
        public virtual PhpValue random_list_values(PhpValue v)
        {
            // Counts down from the length of the list that the indexes are for. The range of each
            // new value shrinks with it.
            var remaining = Operators.GetItemValue(v, "list_count", false).GetValue().DeepCopy();
            var goal = Operators.GetItemValue(v, "select_count", false).GetValue().DeepCopy();
            var list = PhpArray.NewEmpty();

            // Stops when the goal is reached or no items remain, so it returns at most list_count
            // values. For example, with list_count 5 and select_count 3, the values fall in 0..4,
            // then 0..3, then 0..2. If select_count is 10, it stops after 5 values.
            while (Comparison.Compare(Variables.count((PhpValue)list), goal) < 0 && Comparison.Compare(remaining, 0L) > 0)
            {
                PhpValue randomizer = this.sql.get_numrand();
                long num = (long)Operators.GetItemValue(call_method(randomizer, "get_values", 0L, (PhpValue)PhpNumber.Sub(remaining, 1L), 1L), 0L, false);

                // Lowering remaining after each draw makes the nth value lie in 0..list_count-n.
                remaining = (PhpValue)PhpNumber.Sub(remaining, 1L);

                list.Add((PhpValue)num);
            }

            return (PhpValue)list.DeepCopy();
        }

        /// <summary>
        /// Clears the folders, movies, queue and watch log tables.
        /// </summary>
        public virtual PhpValue reset(PhpValue v = default)
        {
            // Deletes the folder rows first, then the movie-to-folder links, then the movies, the
            // queue and the watch log. It leaves preferences, settings and genres untouched.
            this.sql.execute("DELETE FROM folders");
            this.sql.execute("DELETE FROM movie_folder");
            this.sql.execute("DELETE FROM movies");
            this.sql.execute("DELETE FROM queue");
            this.sql.execute("DELETE FROM watch_log");
            return PhpValue.Null;
        }

        /// <summary>
        /// Saves the given values of a movie.
        /// </summary>
        /// <param name="v">an array containing the movie values.</param>
        public virtual PhpValue toggle_movie(PhpValue v = default)
        {
            // The whole incoming array is handed to the builder for the movies table, so the keys
            // in v decide which columns are written.
            this.statement.generate(v, "movies");
            var result = sql.execute(statement.GetOutput());
            return result.DeepCopy();
        }

        /// <summary>
        /// Gets all the movies that are in the queue.
        /// </summary>
        public virtual PhpValue queue(PhpValue v = default)
        {
            // Joins on queue.movie_id and sorts by queue.id, so the movies come back in queue
            // order. A queue row with no matching movie is left out.
            var query = "SELECT movies.* FROM movies, queue WHERE movies.id = queue.movie_id ORDER BY queue.id ASC";
            return sql.get_rows(query, 1L);
        }

        /// <summary>
        /// saves the preferences of the app
        /// </summary>
        public virtual PhpValue preferences(PhpValue v = default)
        {
            // Writes whatever keys v holds into preferences. get_preferences later reads only
            // tv_shows_location and movies_location.
            this.statement.generate(v, "preferences");
            var prefs = this.sql.execute(this.statement.GetOutput());
            return prefs.DeepCopy();
        }

        /// <summary>
        /// Opens the movie and logs that it has started playing.
        /// </summary>
        public virtual PhpValue play_movie(PhpValue v = default)
        {
            // Converting the id with ToLong puts a plain integer into the query text.
            var movie = sql.get_row("SELECT * FROM movies WHERE id = " + Operators.GetItemValue(v, "id", false).ToLong(), 1L);

            var pref_location = this.get_preferences();
            // Joins the movies_location preference and the movie's stored filepath with no
            // separator between them. For example, "D:/films/" and "a.mkv" give "D:/films/a.mkv",
            // so the stored location must end with a separator. The file is launched before the
            // play is logged.
            Process.Start(Operators.GetItemValue(pref_location, "movies_location", false).ToString(context) + Operators.GetItemValue(movie, "filepath", false).ToString(context));

            // Replaces v with an array holding only movie_id, so the watch log insert writes that
            // single column whatever else the message carried.
            v = (PhpValue)new PhpArray(1)
            {
                { "movie_id", Operators.GetItemValue(v, "id", false).GetValue().DeepCopy() },
            };
            // Logs movies
            this.statement.generate(v, "watch_log");
            var rows = sql.execute(statement.GetOutput());

            return rows.DeepCopy();

        }
        /// <summary>
        /// finds the year in the file path and stores it on the movie.
        /// </summary>
        public virtual PhpValue find_year_movie(PhpValue id, PhpValue filepath = default)
        {
            // A missing or null path returns early without touching the database.
            if (Comparison.CeqNull(filepath))
            {
                return PhpValue.Null;
            }
            PhpArray matches;
            // Matches the first run of four digits anywhere in the path. For "Alien 1979 (2003
            // cut).mkv" that is "1979". A five-digit run such as "12345" gives "1234".
            Pchp.Library.PCRE.preg_match("/[0-9]{4}/", filepath.AsString(context), out matches, 0, 0L);

            if (matches != null && matches.Count > 0)
            {
                // Element 0 of the match array is the whole matched text, which here is the four
                // digits.
                PhpValue year = Operators.GetItemValue((PhpValue)matches, 0L, false).GetValue().DeepCopy();

                // Only id and year are passed, so the update changes just the year column of that
                // movie.
                PhpValue movie = (PhpValue)new PhpArray(2)
                {
                    { "id", id.DeepCopy() },
                    { "year", year.DeepCopy() }
                };

                this.statement.generate(movie, "movies");
                sql.execute(this.statement.GetOutput());
            }

            return PhpValue.Null;
        }
        /// <summary>
        /// This will reset the years of all movies that have none.
        /// </summary>
        public virtual PhpValue reset_years(PhpValue v = default)
        {
            // Only movies whose year is still null are rechecked. A movie with no four-digit run
            // in its path stays null and is rechecked on every call.
            var query = "SELECT * FROM movies WHERE year IS NULL";
            PhpValue rows = this.sql.get_rows(query, 1L);

            using (var enumerator = Operators.GetForeachEnumerator(rows, false, typeof(init_base).TypeHandle))
            {
                while (enumerator.MoveNext())
                {
                    var row = enumerator.CurrentValue.GetValue();
                    // Passes the row's id and filepath separately, in the argument order
                    // find_year_movie expects.
                    this.find_year_movie(Operators.GetItemValue(row, "id", false), Operators.GetItemValue(row, "filepath", false));
                }
            }
            return PhpValue.Null;
        }

        /// <summary>
        /// Saves a setting, replacing any previous value of the property.
        /// </summary>
        public virtual PhpValue save_setting(PhpValue v = default)
        {
            // Deletes any earlier row for this property before inserting, so this method leaves
            // one row per property. Single quotes are doubled, so the name O'Brien becomes
            // O''Brien inside the quoted literal.
            this.sql.execute("DELETE FROM settings WHERE property = '" + Operators.GetItemValue(v, "property", false).ToString(context).Replace("'", "''") + "'");
            // The builder gets the full v, including the property key used in the delete above.
            this.statement.generate(v, "settings");

            var result = this.sql.execute(this.statement.GetOutput());
            return result.DeepCopy();
        }
        /// <summary>
        /// Gets all the settings from the Db
        /// </summary>
        public virtual PhpValue get_settings(PhpValue v = default)
        {
            var query = "SELECT * FROM settings";
            var rows = this.sql.get_rows(query, 1L);
            return rows;
        }
        /// <summary>
        /// Gets all the genres that is in the db.
        /// </summary>
        public virtual PhpValue get_genres(PhpValue v = default)
        {
            var query = "SELECT * FROM genres";
            PhpValue rows = this.sql.get_rows(query, 1L);
            return rows;
        }

        /// <summary>
        /// updates the genre.
        /// </summary>
        /// <param name="v">A array containing genre name</param>
        public virtual PhpValue update_genre(PhpValue v = default)
        {

            // Whether this inserts a genre or updates one is left to the builder, based on the
            // keys in v.
            this.statement.generate(v, "genres");
            this.sql.execute(statement.GetOutput());

            return PhpValue.Null;
        }
        /// <summary>
        /// removes the genre and removes any reference from the movie itself.
        /// </summary>
        public virtual PhpValue delete_genre(PhpValue v = default)
        {
                // Deletes the genre first and then clears the genre column on every movie that
                // pointed to it, so no movie is left referring to the removed id.
                this.sql.execute("DELETE FROM genres WHERE id = " + Operators.GetItemValue(v, "id", false).ToLong());
                this.sql.execute("UPDATE movies SET genre = NULL WHERE genre = " + Operators.GetItemValue(v, "id", false).ToLong());
            return PhpValue.Null;
        }

        /// <summary>
        /// Saves a movie found by its file path and returns the value that the write returned. It
        /// then fills in the movie's year from the path.
        /// </summary>
        public virtual PhpValue _movie(PhpValue v = default)
        {
            // check to see if the the movie exists
            var movie_path = Operators.GetItemValue(v, "path", false).GetValue().DeepCopy();

            // The path is matched exactly, with each single quote doubled so it stays inside the
            // literal.
            var query = "SELECT id FROM movies WHERE filepath = '" + movie_path.ToString(context).Replace("'", "''") + "'";
            var row = this.sql.get_row(query, 1L);
            // -1 means no existing movie with this path was found.
            PhpValue id = -1L;
            // If the movie exists, put the id back into $v
            if (!Comparison.CeqNull(row))
            {
                id = Operators.GetItemValue(row, "id", false).GetValue().DeepCopy();
            }
            // Rebuilds v from the path alone, so no other keys from the incoming message reach the
            // builder.
            v = (PhpValue)new PhpArray(1)
            {
                { "filepath", movie_path.DeepCopy() }
            };

            if (id != (PhpValue)(-1L))
            {
                // The id is added only when the path already exists, so the builder receives the
                // existing movie's id in that case.
                PhpValue.EnsureArray(ref v).SetItemValue("id", id.DeepCopy());
            }

            this.statement.generate(v, "movies");
            // The value returned by execute replaces id. That value is then used for the year
            // lookup and returned to the caller.
            id = this.sql.execute(this.statement.GetOutput());

            // Runs after the save so the year is written for the id that execute returned.
            find_year_movie(id, movie_path);

            return id.DeepCopy();
        }

        public virtual PhpValue update_movie(PhpValue v = default)
        {
            // Same flow as toggle_movie: the keys of v choose the movies columns that are written.
            this.statement.generate(v, "movies");

            var rows = sql.execute(statement.GetOutput());

            return rows.DeepCopy();
        }
        /// <summary>
        /// passes each received message to the method named by its action and returns the answers as JSON.
        /// </summary>
        /// <param name="messages_json"></param>
        public virtual PhpString receive_messages(PhpString messages_json)
        {
            // The true argument decodes JSON objects as associative arrays, so action and
            // message_counter are read with array lookups.
            var received_messages = JsonSerialization.json_decode(context, messages_json, true);
            PhpArray messages = PhpArray.NewEmpty();

            using (var enumerator = Operators.GetForeachEnumerator(received_messages, false, typeof(init_base).TypeHandle))
            {
                while (enumerator.MoveNext())
                {
                    var received_message = enumerator.CurrentValue.GetValue();

                    var action = Operators.GetItemValue(received_message, "action", false).GetValue().DeepCopy();
                    Debug.WriteLine("action: " + action.ToString(context));

                    // action and message_counter are removed before dispatch, so the called method
                    // receives only its own payload keys.
                    Operators.GetArrayAccess(ref received_message)?.RemoveKey("action");

                    var message_counter = Operators.GetItemValue(received_message, "message_counter", false).GetValue().DeepCopy();

                    Operators.GetArrayAccess(ref received_message)?.RemoveKey("message_counter");

                    // Dispatches by name through call_method, passing the rest of the message as
                    // the single argument. An action of "get_movies" runs get_movies on this
                    // object.
                    var answer = call_method(PhpValue.FromClass(this), action.ToString(context), received_message);
                    // Each answer is returned together with its message_counter, so the sender can
                    // match replies to requests.
                    PhpValue final = (PhpValue)new PhpArray(2)
                    {
                        { "message", answer.DeepCopy() },
                        { "message_counter", message_counter.DeepCopy() }
                    };

                    messages.Add(final.DeepCopy());
                }
            }

            string encoded = JsonSerialization.json_encode(context, (PhpValue)messages);
            // If encoding fails and returns null, PHP false is converted to a string instead.
            return Pchp.Core.Convert.ToPhpString(encoded != null ? (PhpValue)encoded : PhpValue.False, context);
        }
        /// <summary>
        /// adds a movie to a folder.
        /// </summary>
        public virtual PhpValue add_movie_to_folder(PhpValue v = default)
        {
            // Removing the pairing first means repeated calls do not add duplicate rows for the
            // same movie and folder.
            this.remove_movie_from_folder(v); // remove the old before adding the new.
            this.statement.generate(v, "movie_folder");
            var result = this.sql.execute(this.statement.GetOutput());

            return result.DeepCopy();
        }

        /// <summary>
        /// removes a movie from a folder
        /// </summary>
        public virtual PhpValue remove_movie_from_folder(PhpValue v)
        {
            // Both ids are converted with ToLong, so only the exact movie and folder pair is
            // deleted.
            var query = "DELETE FROM movie_folder WHERE movie_id = " + Operators.GetItemValue(v, "movie_id", false).ToLong() + " AND folder_id = " + Operators.GetItemValue(v, "folder_id", false).ToLong();

            this.sql.execute(query);
            return PhpValue.Null;
        }

        /// <summary>
        /// Removes a movie from the queue.
        /// </summary>
        public virtual PhpValue remove_from_queue(PhpValue v)
        {
            var query = "DELETE FROM queue WHERE movie_id = " + Operators.GetItemValue(v, "movie_id", false).ToLong();
            this.sql.execute(query);

            return PhpValue.Null;
        }
        /// <summary>
        /// Adds a movie to the queue..
        /// </summary>
        public virtual PhpValue add_to_queue(PhpValue v = default)
        {
            // Deleting any existing entry for this movie first keeps each movie in the queue at
            // most once when added through this method.
            var query = "DELETE FROM queue WHERE movie_id = " + Operators.GetItemValue(v, "movie_id", false).ToLong();
            sql.execute(query);
            statement.generate(v, "queue");
            var rows = sql.execute(statement.GetOutput());
            return rows.DeepCopy();
        }

        /// <summary>
        /// generates the playlist and runs the callback that was registered by the view.
        /// </summary>
        public virtual PhpValue generate_playlist_queue(PhpValue v)
        {
            // Reads the queue before anything else, so the file list follows queue order.
            var movies = queue();
            var filelist = PhpArray.NewEmpty();

            using (var enumerator = Operators.GetForeachEnumerator(movies, false, typeof(init_base).TypeHandle))
            {
                while (enumerator.MoveNext())
                {
                    var movie = enumerator.CurrentValue.GetValue();
                    // Collects only the stored file paths, without the movies_location prefix that
                    // play_movie adds.
                    filelist.Add(Operators.GetItemValue(movie, "filepath", false).GetValue().DeepCopy());
                }
            }

            string encoded = JsonSerialization.json_encode(context, (PhpValue)filelist);
            // Requires a callback registered through set_callback under the name
            // "generate_playlist". It is given the file list as a single JSON string.
            Pchp.Core.Convert.AsCallable(Operators.GetItemValue(this.callbacks, "generate_playlist", false), typeof(init_base).TypeHandle, this)
                .Invoke(context, encoded != null ? (PhpValue)encoded : PhpValue.False);

            // The queue is emptied only after the callback has run.
            this.clear_queue();

            return PhpValue.Null;
        }

        /// <summary>
        /// Empties our the queue.
        /// </summary>
        public virtual PhpValue clear_queue(PhpValue v = default)
        {

            sql.execute("DELETE FROM queue");
            return PhpValue.Null;
        }
        /// <summary>
        /// removes the movie from the app
        /// </summary>
        public virtual PhpValue delete_movie(PhpValue v = default)
        {
            var id = Operators.GetItemValue(v, "id", false).GetValue().DeepCopy();
            // Deletes only the movies row. Folder links, queue entries and watch log rows that use
            // the id are not touched here.
            var query = "DELETE FROM movies WHERE id = " + id.ToLong();
            sql.execute(query);
            return PhpValue.Null;
        }

        /// <summary>
        /// Adds a movie to the favourites.
        /// </summary>
        /// <param name="v"> id of movie</param>
        public virtual PhpValue favorite_movie(PhpValue v = default)
        {
            // Same builder flow as toggle_movie. get_favorites later selects rows whose favorite
            // column is 1.
            this.statement.generate(v, "movies");
            var result = this.sql.execute(this.statement.GetOutput());
            return result.DeepCopy();
        }

        /// <summary>
        /// removes a folder
        /// </summary>
        /// <param name="v">An array with the id of the folder to be removed.</param>
        public virtual PhpValue delete_folder(PhpValue v)
        {
            // Deletes only the folders row. movie_folder links that point to it are left in place.
            var query = "DELETE FROM folders WHERE id = " + Operators.GetItemValue(v, "id", false).ToLong();
            this.sql.execute(query);
            return PhpValue.Null;
        }
        /// <summary>
        /// Saves the folder.
        /// </summary>
        public virtual PhpValue folder(PhpValue v = default)
        {

                // Whether this creates or updates a folder is left to the builder, based on the
                // keys in v.
                this.statement.generate(v, "folders");
                var result = this.sql.execute(this.statement.GetOutput());
                return result.DeepCopy();
        }

        public virtual PhpValue get_favorites(PhpValue v = default)
        {
            // Favorites are sorted by file path. Deleted movies are included because deleted is
            // not checked.
            var query = "SELECT * FROM movies WHERE favorite = 1  ORDER BY movies.filepath ASC";
            var rows = sql.get_rows(query, 1L);
            return rows;
        }

        public virtual PhpValue get_folder(PhpValue v = default)
        {
            var folder_id = Operators.GetItemValue(v, "id", false).GetValue().DeepCopy();
            // Returns one folder row, chosen by the numeric id in v.
            var query = "SELECT * FROM folders WHERE id = " + folder_id.ToLong();
            PhpValue row = this.sql.get_row(query, 1L);

            return row;
        }

        public virtual PhpValue get_folders(PhpValue v = default)
        {
            var query = "SELECT * FROM folders";
            var rows = this.sql.get_rows(query, 1L);
            return rows.DeepCopy();
        }

        public virtual PhpValue get_folder_movies(PhpValue v = default)
        {
                var folder_id = Operators.GetItemValue(v, "id", false).GetValue().DeepCopy();
                // Joins through movie_folder to return the movies linked to one folder, sorted by
                // path, including movies marked deleted.
                var query = "SELECT movies.* FROM movie_folder, movies "
                        + "WHERE " + "movie_folder.movie_id = " + "movies.id "
                        + "AND movie_folder.folder_id = " + folder_id.ToLong() + ' '
                        + "ORDER BY movies.filepath ASC";
                var rows = sql.get_rows(query, 1L);
                return rows;
        }

        public virtual PhpValue get_movies(PhpValue v = default)
        {
                // deleted = 0 leaves out the movies that get_trash returns.
                var query = "SELECT * FROM movies WHERE "
                         + "deleted = 0 "
                         + "ORDER BY filepath ASC";
                var rows = sql.get_rows(query, 1L);
                return rows;
        }

        public virtual PhpValue get_trash(PhpValue v = default)
        {
                        // Lists only the movies whose deleted flag is 1.
                        var query = "SELECT * FROM movies WHERE deleted = 1 ORDER BY filepath ASC";
                        var rows = sql.get_rows(query, 1L);
                        return rows;
        }

        /// <summary>
        /// Gets the the tv shows and movies locations.
        /// </summary>
        public virtual PhpValue get_preferences(PhpValue v = default)
        {
            // get_row returns a single row. play_movie reads movies_location from it.
            var query = "SELECT tv_shows_location, movies_location FROM preferences";
            var row = this.sql.get_row(query, 1L);
            return row;
        }

        public virtual PhpValue get_recently_added(PhpValue v = default)
        {
            // The month-ago date is put inside quotes, so created is compared with it as a literal
            // value.
            var date = this.dates.get_month_ago();
            var query = "SELECT * FROM movies "
                  + "WHERE "
                  + "deleted = 0 "
                  + "AND created > '" + date + "'  "
                  + "ORDER BY movies.filepath ASC";

            var rows = this.sql.get_rows(query, 1L);
            return rows;
        }

        public virtual PhpValue get_recently_not_watched(PhpValue v = default)
        {
                var date = this.dates.get_year_ago();
                // Combines two sets: live movies with no watch_log rows, and live movies with a
                // watch_log row created before a year ago.
                var query = "SELECT * FROM movies WHERE deleted = 0 AND " + "(SELECT COUNT(*) FROM watch_log WHERE watch_log.movie_id = movies.id) = 0 "
                  + "UNION SELECT movies.* "
                  + "FROM movies, watch_log "
                  + "WHERE "
                  + "deleted = 0 "
                  + "AND movies.id = watch_log.movie_id "
                  + "AND watch_log.created < '" + date + "'  "
                  + "ORDER BY movies.filepath ASC";
                var rows = this.sql.get_rows(query, 1L);
                return rows;
        }

        public virtual PhpValue get_recently_watched(PhpValue v = default)
        {
            // Movies with a watch log entry newer than a year ago. A movie watched several times
            // in that span is returned once for each entry.
            var date = this.dates.get_year_ago();
            var query = "SELECT movies.* "
                  + "FROM movies, watch_log "
                  + "WHERE "
                  + "deleted = 0 "
                  + "AND  " + "movies.id = watch_log.movie_id "
                  + "AND watch_log.created > '" + date + "'  "
                  + "ORDER BY movies.filepath ASC";

            var rows = this.sql.get_rows(query, 1L);
            return rows;
        }

        /// <summary>
        /// Calls the method with the given name on the target object.
        /// </summary>
        private PhpValue call_method(PhpValue target, string method, params PhpValue[] arguments)
        {
            // Builds a PHP callable of the form [target, method] and resolves it with init_base as
            // the calling class. receive_messages uses it for actions, and the shuffles use it to
            // call get_values.
            var callable = Pchp.Core.Convert.AsCallable((PhpValue)new PhpArray(2) { target, (PhpValue)method }, typeof(init_base).TypeHandle, this);
            return callable.Invoke(context, arguments);
        }
    }
}
