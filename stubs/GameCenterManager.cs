// Stand-in for the leaderboards service. No member of it is called by the game.
using UnityEngine;

public class GameCenterManager : MonoBehaviour
{
}
