// Stand-in for the sharing service. No member of it is called by the game.
using UnityEngine;

public class SocialManager : MonoBehaviour
{
}
