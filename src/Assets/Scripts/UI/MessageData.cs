/*
 * Serializable pairing of a string key with an I2TermSelector term.
 */
using Assets.Scripts.Utils.I2Utils;
using System;
using UnityEngine;

namespace Assets.Scripts.UI
{
  [Serializable]
  public struct MessageData
  {
    public string Key;
    public I2TermSelector Term;
  }
}
