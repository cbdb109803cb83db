using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds what Unity's scene would hold (no scene file is written): one GameObject per manager and
/// view, each reference field pointed at the one component of its type, blank UI placeholders for
/// the rest, the prefabs, and then the inspector values (Inspector). The host and the tests share it.
/// </summary>
public class SceneBuilder
{
    public static readonly Type[] SceneTypes =
    {
        typeof(FlowMaster), typeof(TranslateUtil), typeof(SlaveClient), typeof(MasterClient), typeof(MultiplayerMaster),
        typeof(GameSettings), typeof(LoginMaster), typeof(LocalStorage), typeof(DatabaseMaster), typeof(ImageURLLoader),
        typeof(XPToLevelConverter), typeof(SoundMaster), typeof(ShopMaster), typeof(CurrencyHelper), typeof(ParseManager),
        typeof(FacebookMaster), typeof(AnalyticsMaster), typeof(NonHumanPlayerInfoGenerator), typeof(RummiTweener), typeof(DebugAndTest),
        typeof(LoginView), typeof(MenuView), typeof(LobbyView), typeof(CreateGameView), typeof(GameView2D), typeof(GameView3D),
        typeof(PopupView), typeof(ShopView), typeof(AvatarView), typeof(AboutView), typeof(SettingsView), typeof(ProfileStrip),
        typeof(GameRulesView), typeof(BackgroundBlockerView), typeof(InviteFriendsView), typeof(RateUsView), typeof(PrivacyView)
    };

    public GameObject Root;
    public GameObject Prefabs;
    public readonly Dictionary<Type, Component> Singletons = new Dictionary<Type, Component>();
    /// <summary>Buttons whose handler takes a value set in the inspector, by "View.Method value"; the host selects the one it clicks.</summary>
    public readonly Dictionary<string, GameObject> Buttons = new Dictionary<string, GameObject>();

    public T Get<T>() where T : Component
    {
        return (T)Singletons[typeof(T)];
    }

    /// <summary>Builds the scene inactive, wires and fills it, then activates it (Awake, OnEnable; Start on the first frame).</summary>
    public static SceneBuilder Build()
    {
        SceneBuilder scene = new SceneBuilder();
        scene.Root = new GameObject("Scene");
        scene.Root.SetActive(false);
        scene.Prefabs = new GameObject("Prefabs");
        scene.Prefabs.SetActive(false);

        foreach (Type type in SceneTypes)
        {
            GameObject go = new GameObject(type.Name);
            go.transform.SetParent(scene.Root.transform);
            scene.Singletons[type] = go.AddComponent(type);
        }
        scene.Get<AnalyticsMaster>().gameObject.AddComponent<GoogleAnalyticsV4>();
        Inspector.Prefill(scene);

        foreach (Component component in scene.Singletons.Values.ToList())
        {
            scene.Fill(component);
        }
        Inspector.Apply(scene);
        scene.Root.SetActive(true);
        return scene;
    }

    /// <summary>A prefab: an inactive-held GameObject with the component its users look up, filled like the scene's.</summary>
    public T Prefab<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(Prefabs.transform);
        T component = go.AddComponent<T>();
        Fill(component);
        return component;
    }

    /// <summary>A child placeholder under a component, holding one component of the given type.</summary>
    public UnityEngine.Object Child(Component owner, string name, Type type)
    {
        if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Material))
        {
            UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
        if (type == typeof(Texture) || type == typeof(Texture2D))
        {
            return new Texture2D(1, 1) { name = name };
        }
        GameObject go = new GameObject(name);
        go.transform.SetParent(owner.transform);
        if (type == typeof(GameObject))
        {
            return go;
        }
        if (type == typeof(ButtonUtil))
        {
            // A ButtonUtil sits on a button whose first child is its label.
            go.AddComponent<Button>();
            new GameObject("Label", typeof(Text)).transform.SetParent(go.transform);
        }
        Component component = type == typeof(Transform) ? go.transform : go.AddComponent(type);
        Fill(component);
        return component;
    }

    /// <summary>
    /// Sets each serialized field that is still empty, as the scene would: references to the scene's one
    /// component of that type, else a blank child placeholder; strings empty; arrays empty; serializable
    /// classes new; and arrays of (screen name, object) pairs one entry per enum value.
    /// </summary>
    public void Fill(Component component)
    {
        if (component.GetType().Assembly != typeof(FlowMaster).Assembly)
        {
            return;
        }
        foreach (FieldInfo field in SerializedFields(component.GetType()))
        {
            object value = field.GetValue(component);
            Type type = field.FieldType;
            if (value != null && !(value is UnityEngine.Object && (UnityEngine.Object)value == null)
                && !(value is Array && ((Array)value).Cast<object>().All(e => e == null) && ((Array)value).Length > 0))
            {
                continue;
            }
            if (type == typeof(string))
            {
                field.SetValue(component, string.Empty);
            }
            else if (typeof(UnityEngine.Object).IsAssignableFrom(type) && type != typeof(TextAsset))
            {
                Component single = Singletons.Values.FirstOrDefault(c => type.IsInstanceOfType(c));
                field.SetValue(component, single != null ? single : Child(component, field.Name, type));
            }
            else if (type.IsArray)
            {
                field.SetValue(component, NewArray(component, field, value as Array));
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                field.SetValue(component, Activator.CreateInstance(type));
            }
            else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                field.SetValue(component, Activator.CreateInstance(type));
            }
        }
    }

    private Array NewArray(Component owner, FieldInfo field, Array given)
    {
        Type element = field.FieldType.GetElementType();
        FieldInfo[] pair = element.IsClass && element.IsDefined(typeof(SerializableAttribute), false) ? element.GetFields() : new FieldInfo[0];
        FieldInfo nameField = pair.FirstOrDefault(f => f.FieldType.IsEnum);
        FieldInfo objectField = pair.FirstOrDefault(f => typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(TextAsset));
        if (nameField != null && objectField != null)
        {
            Array names = Enum.GetValues(nameField.FieldType);
            Array screens = Array.CreateInstance(element, names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                object entry = Activator.CreateInstance(element);
                nameField.SetValue(entry, names.GetValue(i));
                objectField.SetValue(entry, Child(owner, names.GetValue(i).ToString(), objectField.FieldType));
                screens.SetValue(entry, i);
            }
            return screens;
        }
        int count = given != null ? given.Length : 0;
        Array array = Array.CreateInstance(element, count);
        for (int i = 0; i < count && typeof(UnityEngine.Object).IsAssignableFrom(element); i++)
        {
            array.SetValue(Child(owner, field.Name + i, element), i);
        }
        return array;
    }

    private static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsInitOnly
                    && !field.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    yield return field;
                }
            }
        }
    }
}
