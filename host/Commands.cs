// The host's typed commands, one a line; Run returns what to print ("" for nothing).
//   wait N          run N frames (1/60 s each)
//   key A|D|W N     hold the key for N frames, then release it
//   stick X         hold the joystick at X in -1..1 (0 lets go)
//   click NAME      tap the active object of that name
//   drag FROM TO    drag a gem between two slots of the open gem box (Slot0..27, My0..3, Boss0..3)
//   show            print the screen: visible texts and buttons, the hero, the enemies, the gems, the run
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static string Run(string line)
    {
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
            return "";
        int n;
        switch (w[0])
        {
            case "wait" when w.Length == 2 && int.TryParse(w[1], out n) && n >= 0:
                Engine.Frames(n);
                return "";
            case "key" when w.Length == 3 && (w[1] == "A" || w[1] == "D" || w[1] == "W") && int.TryParse(w[2], out n) && n >= 0:
                var key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1]);
                Engine.SetKey(key, true);
                Engine.Frames(n);
                Engine.SetKey(key, false);
                return "";
            case "stick" when w.Length == 2 && float.TryParse(w[1], NumberStyles.Float, Inv, out float x):
                return Stick(Mathf.Clamp(x, -1f, 1f));
            case "click" when w.Length == 2:
                return Click(w[1]);
            case "drag" when w.Length == 3:
                return Drag(w[1], w[2]);
            case "show" when w.Length == 1:
                return Show();
        }
        return "unknown command: " + line.Trim() + " (commands: wait N, key A|D|W N, stick X, click NAME, drag FROM TO, show)";
    }

    static string Stick(float x)
    {
        var joystick = BattleScene.Joystick;
        if (joystick == null || !joystick.gameObject.activeInHierarchy)
            return "the joystick is not shown";
        var rt = (RectTransform)joystick.transform;
        Vector2 centre = rt.position;
        if (x == 0)
        {
            Engine.PointerUp(joystick.gameObject, centre);
            return "";
        }
        var point = centre + new Vector2(x * rt.sizeDelta.x / 2, 0);
        Engine.PointerDown(joystick.gameObject, point);
        Engine.Drag(joystick.gameObject, point);
        return "";
    }

    static string Click(string name)
    {
        var go = GameObject.Find(name);
        if (go == null)
            return "no active object named " + name;
        Engine.Click(go);
        return "";
    }

    static string Drag(string from, string to)
    {
        var popup = BattleScene.ItemPopup;
        if (popup == null || !popup.gameObject.activeInHierarchy)
            return "the gem box is not open";
        var slots = popup._slotList.Concat(popup._mySlotList).Concat(popup._bossSlotList).ToList();
        var a = slots.Find(s => s.name == from);
        var b = slots.Find(s => s.name == to);
        if (a == null || b == null)
            return "no slot named " + (a == null ? from : to);
        Vector2 start = popup._cam.WorldToScreenPoint(a.transform.position);
        Vector2 end = popup._cam.WorldToScreenPoint(b.transform.position);
        Engine.PointerDown(popup.gameObject, start);
        Engine.Drag(popup.gameObject, end);
        Engine.PointerUp(popup.gameObject, end);
        return "";
    }

    static string Show()
    {
        var sb = new StringBuilder();
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>().Where(Visible))
            sb.AppendLine(t.name + ": " + Regex.Replace(t.text ?? "", "<[^>]*>", ""));
        var buttons = UnityEngine.Object.FindObjectsOfType<Button>().Where(Visible).Select(b => b.name);
        sb.AppendLine("buttons: " + string.Join(" ", buttons));

        var battle = MNBattle.instance;
        var hero = BattleScene.Hero;
        if (hero != null)
            sb.AppendLine(string.Format(Inv, "hero: hp {0}/{1} x {2:0.00} {3}", hero.GetHp(), hero.GetMaxHp(), hero.GetPosition().x, hero.GetState()));
        if (battle != null)
        {
            foreach (var e in battle._enemyList.Where(e => e != null))
                sb.AppendLine(string.Format(Inv, "enemy {0}: hp {1} x {2:0.00} {3}", e.name, e.GetHp(), e.GetPosition().x, e.GetState()));
        }

        var data = MNData.instance;
        if (data != null)
        {
            Gems(sb, "Slot", data._myItemSlotList);
            Gems(sb, "My", data._mySlotList);
            Gems(sb, "Boss", data._bossSlotList);
        }
        if (battle != null)
            sb.AppendLine(string.Format(Inv, "stage {0}, lv {1}, exp {2}/{3}{4}", battle._stageNo, battle.lv, battle.myExp,
                battle.GetNeedExp(), data != null ? ", best stage " + data._bestStage : ""));
        return sb.ToString().TrimEnd();
    }

    /// <summary>Shown unless a canvas group above it is faded out (FindObjectsOfType gives active ones only).</summary>
    static bool Visible(Component c)
    {
        for (var t = c.transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0)
                return false;
        }
        return true;
    }

    static void Gems(StringBuilder sb, string prefix, List<Item> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (!items[i].IsNull())
                sb.AppendLine(string.Format("{0}{1}: colour {2} ({3}), grade {4}", prefix, i, items[i]._color,
                    MNData.instance.GetItemText(items[i]), items[i]._rate));
        }
    }
}
