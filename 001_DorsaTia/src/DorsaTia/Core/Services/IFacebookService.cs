/*
 * Facebook state flags plus auth, revoking auth, a wall post that returns a bool, and reading
 * likes and posts as lists of Like and Post.
 */
using System.Collections.Generic;

namespace DorsaTia.Core.Services
{
    public interface IFacebookService
    {
        bool IsRelaxed { get; }
        bool Authenticated { get; }
        bool LikedUs { get; }
        bool SharedAboutUs { get; }

        void Auth();
        void RevokeAuth();
        bool PostToWall(string postMessage, string postLinkDescription);
        List<Like> GetLikes();
        List<Post> GetPosts();
    }
}
