using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utils.SerializableVariables
{
    /// <summary>
    /// Asset-based list that lets several components share the same values.
    /// </summary>
    [Serializable]
    public abstract class ListReference<T> : ScriptableObject
    {
        public List<T> List;
    }

    /// <summary>
    /// Concrete subclasses are needed because Unity cannot create generic ScriptableObject assets.
    /// </summary>
    [Serializable, CreateAssetMenu(menuName = "DorlaVia/List (int)", fileName = "New Int List.asset")]
    public class ListReferenceInt : ListReference<int>
    {
    }

    [Serializable, CreateAssetMenu(menuName = "DorlaVia/List (string)", fileName = "New String List.asset")]
    public class ListReferenceString : ListReference<string>
    {
    }
}
