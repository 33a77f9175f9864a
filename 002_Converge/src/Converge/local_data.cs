/*
 * Reads and writes a SQLite media library through the inherited query, execute and insert helpers,
 * using a preferences row and the movies, queue and watch_log tables. generate_playlist ties these
 * together: it reads the queue in order, logs each queued movie to watch_log, looks up its file
 * path, writes M3U-style entry lines, then empties the queue. The path prefix comes from a field
 * that only get_preferences fills, so that call should come first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Data.Sqlite;
using noob_base_sharp;

namespace converge
{
public class local_data_instance : local_data {
   /// <summary>
   /// Prefix joined to each movie's filepath in generate_playlist; until get_preferences runs it is
   /// null, and string concatenation then treats it as empty.
   /// </summary>
   public String movies_location;
   public String playlist_location;

   public local_data_instance() {
      init(null);
   }

   public Dictionary<String, String> get_preferences() {
      List<String> fields = new List<String>{
         "tv_shows_location",
         "movies_location"
      };
      List<Dictionary<String, String>> prefs = query("SELECT tv_shows_location, movies_location FROM preferences", fields, null, null);
      // With no preferences row, an empty dictionary comes back and both location fields keep
      // their earlier values.
      if (prefs.Count == 0) {
         return new Dictionary<String, String>();
      }
      movies_location = prefs[0]["tv_shows_location"];
      playlist_location = prefs[0]["movies_location"];
      return prefs[0];
   }

   public void set_preferences(String folder) {
      /* there can only be one */
      execute("DELETE FROM preferences", null);
      // The delete above keeps the table at one row; the same folder is stored in both columns.
      insert(new Dictionary<String, object>{
         { "tv_shows_location", folder },
         { "movies_location", folder }
      }, "preferences");
   }

   public void delete_movie(int id) {
      Dictionary<String, String> parameters = new Dictionary<String, String>{
            { "id", id.ToString() }
         };
      execute("DELETE FROM movies WHERE id = @id", parameters);
   }

   public List<Dictionary<String, object>> get_movies() {
      return query_("SELECT * FROM movies");
   }

   public String generate_playlist() {
      String playlist = "";
      List<movie> queue = this.queue();

      List<String> brackets = new List<String> {"[", "]"};
      List<String> escaped_brackets = new List<String> {"%5B", "%5D"};
      foreach (movie queued in queue) {
         // Logging happens while the playlist is built, so generating it counts each queued movie
         // as played.
         play_movie(queued.id);
         playlist += "#EXTINF:1448,0\n";
         int i = 0;
         // get_movie runs one extra query per queued movie just to fetch filepath.
         String file = movies_location + get_movie(queued.id).filepath;
         // Brackets become URL escapes in list order, e.g. "a[1].mkv" becomes "a%5B1%5D.mkv";
         // other characters are left as they are.
         foreach (String bracket in brackets) {
            file = file.Replace(bracket, escaped_brackets[i]);
            i++;
         }
         playlist += file + "\n";
      }
      // Because the queue is emptied, a second call returns an empty string until more movies are
      // queued.
      clear_queue();
      return playlist;
   }

   public movie get_movie(string id) {
      Dictionary<String, String> parameters = new Dictionary<String, String>{
            { "id", id }
         };
      List<String> fields = new List<String>{
            "filepath"
         };
      List<movie> movies = new List<movie>();
      query("SELECT filepath FROM movies WHERE id = @id", fields, parameters, delegate(SqliteDataReader result) {
         while (result.Read()) {
            movie movie = new movie {
               filepath = result.GetString(0)
            };
            movies.Add(movie);
         }
         return true;
      });
      // If no row matches the id, the list is empty and indexing it throws
      // ArgumentOutOfRangeException.
      return movies[0];
   }

   public String play_movie(String movie_id) {
      Dictionary<String, object> parameters = new Dictionary<string, object>{
            { "movie_id", movie_id }
         };
      return insert(parameters, "watch_log");
   }

   public void clear_queue() {
      execute("DELETE FROM queue", null);
   }

   public List<movie> queue() {
      Dictionary<String, String> parameters = new Dictionary<String, String>();
      List<String> fields = new List<String>{
            "id", "filename", "filepath", "created", "favorite", "checked"
         };
      List<movie> movies = new List<movie>();
      // The join yields one row per queue entry, ordered by queue.id, so a movie queued twice
      // appears twice.
      query("SELECT movies.id, movies.filename, movies.filepath, movies.created, movies.favorite, movies.checked FROM movies, queue WHERE movies.id = queue.movie_id ORDER BY queue.id ASC", fields, parameters, delegate (SqliteDataReader result) {
         while (result.Read()) {
            // The columns are named in the order of the fields above. Only id is read as an
            // integer.
            movie movie = new movie {
               id = result.GetInt32(0).ToString(),
               filename = result.GetString(1),
               filepath = result.GetString(2),
               created = result.GetString(3),
               favorite = result.GetString(4),
               _checked = result.GetString(5)
            };
            movies.Add(movie);
         }
         return true;
      });
      return movies;
   }
}
/// <summary>
/// Holds a movie row with every column as a string; get_movie fills only filepath, queue fills all
/// six.
/// </summary>
public class movie {
   public String id;
   public String filename;
   public String filepath;
   public String created;
   public String favorite;
   public String _checked;
}
}
