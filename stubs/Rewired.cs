// Stand-in for the Rewired input library and the controller behind it: players by id whose
// action values the controller's stand-in sets once a frame (SetActions), with axes and
// buttons read from them.
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        public static Players players = new Players();
    }

    public class Players
    {
        readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();

        public Player GetPlayer(int playerId) =>
            byId.TryGetValue(playerId, out Player p) ? p : byId[playerId] = new Player();
    }

    public class Player
    {
        Dictionary<string, float> now = new Dictionary<string, float>(), before = new Dictionary<string, float>();

        /// <summary>This frame's action values; an action not named is 0, and one not 0 is held.</summary>
        public void SetActions(Dictionary<string, float> values)
        {
            before = now;
            now = values;
        }

        public float GetAxis(string action) => now.GetValueOrDefault(action);
        public bool GetButtonDown(string action) => now.GetValueOrDefault(action) != 0 && before.GetValueOrDefault(action) == 0;
        public bool GetButtonUp(string action) => now.GetValueOrDefault(action) == 0 && before.GetValueOrDefault(action) != 0;
    }
}
