// Stand-in for the in-app store. Nothing is bought here: the store answers unpaid and nothing sets "RemoveAds".
using UnityEngine;

public class IAPManager : MonoBehaviour
{
}
