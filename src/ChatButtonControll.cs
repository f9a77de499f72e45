/*
 * An empty MonoBehaviour that adds no behaviour when attached to an object.
 */
using UnityEngine;

public class ChatButtonControll : MonoBehaviour
{
}
