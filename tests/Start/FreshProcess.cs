using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Loader;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using Assets.Scripts.Data;

/// <summary>
/// The state a new process would have in the game's own statics that the start keeps across a run: the
/// server layer's loading flags, the saved-data stores (bound to the data folder they were first read from),
/// the once-per-session flags, the opponent data, the notifications' push token and callbacks and the clan
/// layer's state. The values a new process starts with are read from a fresh load of the game's assembly; an
/// object an initializer made (e.g. a signal) is made anew. The engine's state is TestWorld's.
/// </summary>
public static class FreshProcess
{
    private const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    private static readonly Type[] Types = { typeof(PlayfabManager), typeof(GlobalData), typeof(MultiplayerData), typeof(DorlaVia.Notifications.NotificationsManager), typeof(Assets.Scripts.Playfab.ClanPlayFab) };

    private static Assembly _fresh;

    public static void Reset()
    {
        foreach (Type type in Types)
        {
            Reset(type);
        }
        // Listeners of window managers of earlier runs are gone with their objects.
        WindowDetail.WindowCloseRequest.RemoveAllListeners();
    }

    private static void Reset(Type type)
    {
        Type freshType = FreshAssembly.GetType(type.FullName, true);
        foreach (FieldInfo field in type.GetFields(Statics))
        {
            if (field.IsLiteral || field.IsInitOnly)
            {
                continue;
            }
            object initial = freshType.GetField(field.Name, Statics).GetValue(null);
            field.SetValue(null, Live(initial, field.FieldType));
        }
    }

    /// <summary>The fresh value in this process's types: numbers, flags and texts as they are, enums by value,
    /// and an object an initializer made as a new object of its type.</summary>
    private static object Live(object initial, Type fieldType)
    {
        if (initial == null)
        {
            return null;
        }
        if (fieldType.IsEnum)
        {
            return Enum.ToObject(fieldType, Convert.ToInt64(initial));
        }
        if (initial is string || initial.GetType().IsPrimitive)
        {
            return initial;
        }
        Type type = initial.GetType();
        if (type.Assembly == _fresh)
        {
            type = fieldType.Assembly.GetType(type.FullName, true);
        }
        return Activator.CreateInstance(type, true);
    }

    /// <summary>The game's assembly loaded anew (its other assemblies are shared).</summary>
    private static Assembly FreshAssembly
    {
        get
        {
            if (_fresh == null)
            {
                var context = new AssemblyLoadContext("fresh-game", true);
                _fresh = context.LoadFromAssemblyPath(typeof(PlayfabManager).Assembly.Location);
            }
            return _fresh;
        }
    }
}
