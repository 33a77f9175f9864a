/*
 * xUnit tests that run local_data_instance against tables made by init_base, covering preferences,
 * movie deletion, playlist output with its queue and watch log, and cubic Bezier easing. xUnit
 * builds a new class instance for each test, so each test starts from its own constructor run.
 */
using System.Collections.Generic;
using System.Linq;
using converge;
using Xunit;

namespace Converge.Tests
{
    public class LocalDataTests : DataFolder
    {
        readonly local_data_instance data;

        public LocalDataTests()
        {
            // As in MainPage: init_base creates the tables that local_data_instance reads.
            new construct.init_base();
            data = new local_data_instance();
        }

        /// <summary>
        /// Uses the path as both filepath and filename, and returns the new row's id as a string,
        /// which the tests parse back to a number.
        /// </summary>
        string AddMovie(string path) => data.insert(new Dictionary<string, object> { { "filepath", path }, { "filename", path } }, "movies");

        [Fact]
        public void Set_preferences_keeps_one_location_that_get_preferences_reads()
        {
            data.set_preferences("/films/");
            // The second call must replace the first, so only "/movies/" is read back.
            data.set_preferences("/movies/");
            var preferences = data.get_preferences();
            Assert.Equal("/movies/", preferences["movies_location"]);
            // Both the movies and playlist locations come out as the single stored value.
            Assert.Equal(new[] { "/movies/", "/movies/" }, new[] { data.movies_location, data.playlist_location });
        }

        [Fact]
        public void Delete_movie_removes_it_from_get_movies()
        {
            string first = AddMovie("a.mkv");
            AddMovie("b.mkv");
            data.delete_movie(int.Parse(first));
            Assert.Equal(new object[] { "b.mkv" }, data.get_movies().Select(movie => movie["filepath"]));
        }

        [Fact]
        public void Generate_playlist_lists_the_queue_under_the_movies_location_logs_and_empties_it()
        {
            data.set_preferences("/movies/");
            data.get_preferences();
            string heat = AddMovie("Heat [1995].mkv"), ran = AddMovie("Ran.avi");
            data.insert(new Dictionary<string, object> { { "movie_id", ran } }, "queue");
            data.insert(new Dictionary<string, object> { { "movie_id", heat } }, "queue");

            // Entries follow queue insertion order, Ran before Heat, each prefixed with the movies
            // location, with brackets percent-encoded as %5B and %5D.
            Assert.Equal("#EXTINF:1448,0\n/movies/Ran.avi\n#EXTINF:1448,0\n/movies/Heat %5B1995%5D.mkv\n", data.generate_playlist());
            // Ids come back as long, logged in the same queue order.
            Assert.Equal(new object[] { long.Parse(ran), long.Parse(heat) }, data.query_("SELECT movie_id FROM watch_log ORDER BY id").Select(row => row["movie_id"]));
            Assert.Empty(data.queue());
        }

        [Fact]
        public void Bezier_easing_follows_the_css_curve()
        {
            // These control points are the CSS "ease" curve, which gives about 0.8024 at the
            // midpoint.
            var ease = new CubicBezierEasings.easings().bezier(0.25, 0.1, 0.25, 1);
            Assert.Equal(0, ease.Ease(0));
            Assert.Equal(0.8024, ease.Ease(0.5), 4);
            Assert.Equal(1, ease.Ease(1));
            // Control points on the diagonal make the curve linear, so 0.3 maps to 0.3.
            Assert.Equal(0.3, new CubicBezierEasings.easings().bezier(0, 0, 1, 1).Ease(0.3), 6);
        }
    }
}
