/*
 * Data shapes for Facebook: a like, a post and the Me user, each with a string Id and one more
 * string field.
 */
namespace DorsaTia.Core.Services
{
    public class Like
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class Post
    {
        public string Id { get; set; }
        public string Message { get; set; }
    }

    public class Me
    {
        public string Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// False if either Id or Name is null or empty.
        /// </summary>
        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(Id) && !string.IsNullOrEmpty(Name); }
        }
    }
}
