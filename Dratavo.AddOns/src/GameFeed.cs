/*
 * Names FeedFile closed over Game, adding no members of its own.
 */
namespace Dratavo.AddOns
{
    public class GameFeed : FeedFile<Game>
    {
    }
}
