using System;
using System.Reflection;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using Assets.Scripts.Data;

/// <summary>
/// The state a new process would have in the game's own statics that the start keeps across a run:
/// the server layer's loading flags, the saved-data stores (bound to the data folder they were first read
/// from), the once-per-session flags and the opponent data. The engine's state is TestWorld's.
/// </summary>
public static class FreshProcess
{
    private const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static void Reset()
    {
        Reinitialize(typeof(PlayfabManager));
        Reinitialize(typeof(GlobalData));
        Reinitialize(typeof(MultiplayerData));
        // Listeners of window managers of earlier runs are gone with their objects.
        WindowDetail.WindowCloseRequest.RemoveAllListeners();
    }

    /// <summary>
    /// Every static field back to its default, then the type's initializers run again (only for types whose
    /// statics are all writable, so no constant was taken from them).
    /// </summary>
    private static void Reinitialize(Type type)
    {
        foreach (FieldInfo field in type.GetFields(Statics))
        {
            if (field.IsLiteral)
            {
                continue;
            }
            if (field.IsInitOnly)
            {
                throw new InvalidOperationException(type.Name + "." + field.Name + " is read-only: the type cannot be made fresh.");
            }
            field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        }
        type.TypeInitializer?.Invoke(null, null);
    }
}
