// Stand-in for the game's option menu (Menu.Remix.MixedUI): the members that src/ExpGrabFix.cs
// calls. The host applies saved values by setting a Configurable's Value; a check box or slider
// starts from its configurable and holds what the user sets until it is saved.
using System.Collections.Generic;
using UnityEngine;

namespace Menu.Remix.MixedUI
{
    public class Configurable<T>
    {
        public T Value;

        public Configurable(T defaultValue) => Value = defaultValue;
    }

    public class OptionConfig
    {
        public Configurable<T> Bind<T>(string key, T defaultValue) => new Configurable<T>(defaultValue);
    }

    public abstract class OptionInterface
    {
        public OptionConfig config = new OptionConfig();
        public OpTab[] Tabs;

        public virtual void Initialize() { }

        public virtual void Update() { }
    }

    public class OpTab
    {
        public readonly List<UIelement> items = new List<UIelement>();

        public OpTab(OptionInterface owner, string name) { }

        public void AddItems(params UIelement[] elements) => items.AddRange(elements);
    }

    public abstract class UIelement { }

    public class OpCheckBox : UIelement
    {
        public bool greyedOut;
        public bool value;

        public OpCheckBox(Configurable<bool> config, float posX, float posY) => value = config.Value;
    }

    public class OpSlider : UIelement
    {
        public int min, max;
        public int value;

        public OpSlider(Configurable<int> config, Vector2 pos, int length) => value = config.Value;
    }

    public class OpLabel : UIelement
    {
        public string text;

        public OpLabel(float posX, float posY, string text, bool bigText = false) => this.text = text;

        public OpLabel(Vector2 pos, Vector2 size, string text) => this.text = text;
    }
}

namespace Menu.Remix.MixedUI.ValueTypes
{
    /// <summary>Reads what an element holds now, which may not be saved yet.</summary>
    public static class ValueReaders
    {
        public static bool GetValueBool(this OpCheckBox checkBox) => checkBox.value;

        public static int GetValueInt(this OpSlider slider) => slider.value;
    }
}
