// The launcher's start, account part: the personal center on the home page (it makes the AccountManager), the
// user manager page (sign-in, registration, password retrieval), the activation code page, the orders window and
// the on-screen keyboard they type on, with the popup templates they open. Host command:
//   type TEXT  click, one after another, the keys of TEXT in the keyboard layout shown
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using solvodex;

public static partial class LauncherStart
{
    static partial void BuildAccount(GameObject[] scene)
    {
        GameObject menu = scene[2];
        GameObject templates = scene[3];
        Font font = Resources.Load("font/SourceHanSansCN-Regular") as Font;

        // The personal center: free space, the account, and the local manager's tabs that the downloads part puts
        // in it (PersonalCenter collects them). Its Start is the only place the AccountManager is made, so it sits
        // on the home page, active from the start.
        GameObject center = Panel(menu, "Home/PersonalCenter", 600, 900);
        Panel(center, "Memory", 300, 40).AddComponent<SolvodexUIText>();
        GameObject account = Panel(center, "Account", 500, 160);
        Panel(account, "logout", 160, 60).AddComponent<SolvodexUISimpleButton>();
        Panel(account, "login", 160, 60).AddComponent<SolvodexUISimpleButton>();
        account.AddComponent<PersonalAccount>()._quitPopup = YesNoTemplate(templates, "AccountQuitPopup", 500);
        center.AddComponent<PersonalCenter>();

        // The orders window: the local manager's first window (the downloads part builds the local manager).
        BuildAccountOrders(menu.transform.Find("Home/LocalWindowManager/OrderScrollControl").gameObject, templates, font);

        // The user manager page: its three windows, the function buttons, the confirmation and the keyboard.
        GameObject users = menu.transform.Find("UserManager").gameObject;
        Panel(users, "UserRegisterWindow", 800, 200).AddComponent<UserRegister>();
        GameObject waiting = Panel(templates, "LoginWaitingPopup", 400, 300);
        Panel(waiting, "Spinner", 80, 80).AddComponent<SolvodexUIRawImage>();
        waiting.AddComponent<PopupWaiting>();
        Panel(users, "UserLoginWindow", 800, 200).AddComponent<UserLogin>().WaitingPopup = waiting;
        Panel(users, "PasswdRetrievalWindow", 800, 200).AddComponent<PasswordRetrieval>();
        foreach (string button in new string[] { "LoginButton", "ForgetButton", "RegisterButton", "QuitButton" })
        {
            Panel(users, "FuncButton/" + button, 300, 80).AddComponent<SolvodexUISimpleButton>();
        }
        Panel(users, "OkSets/OkButton", 300, 80).AddComponent<SolvodexUISimpleButton>();
        Panel(users, "OkSets/TextSuccess", 600, 80).AddComponent<SolvodexUIText>();
        BuildOnScreenKeyboard(users, templates, font);
        users.AddComponent<UserManagerController>();

        // The activation code page: the keyboard and the confirmation shown once the code is taken.
        GameObject activation = menu.transform.Find("Activation").gameObject;
        BuildOnScreenKeyboard(activation, templates, font);
        Panel(activation, "OkSets/OkButton", 300, 80).AddComponent<SolvodexUISimpleButton>();
        activation.transform.Find("OkSets").gameObject.SetActive(false);
        activation.AddComponent<ActivationCode>();
    }

    // The orders list: the activation button first (the window takes the first button below it), the pager, the
    // scroller of OrderIcon cells and the "no data" image.
    private static void BuildAccountOrders(GameObject orders, GameObject templates, Font font)
    {
        orders.AddComponent<RectTransform>().sizeDelta = new Vector2(1200, 700);
        Panel(orders, "Activation", 200, 60).AddComponent<SolvodexUISimpleButton>();
        GameObject pager = Panel(orders, "PageTurn", 1200, 60);
        Panel(pager, "Prev", 60, 60).AddComponent<SolvodexUISimpleButton>();
        Panel(pager, "Next", 60, 60).AddComponent<SolvodexUISimpleButton>();
        pager.AddComponent<PageTurn>();
        EnhancedUI.EnhancedScroller.EnhancedScroller scroller = Panel(orders, "Scroller", 1200, 486).AddComponent<EnhancedUI.EnhancedScroller.EnhancedScroller>();
        Panel(orders, "nodata", 300, 200).AddComponent<SolvodexUIRawImage>();
        OrderIcon cell = Panel(templates, "OrderIcon", 1200, 162).AddComponent<OrderIcon>();
        AccountText(AccountTextLayer(cell, "_title"), font);
        OrderScrollControl control = orders.AddComponent<OrderScrollControl>();
        control.myScroller = scroller;
        control.cellviewPrefab = cell;
    }

    // The on-screen keyboard below a page, named "Keyboard" as the pages find it: the three layouts of keys (a key
    // types its object's name), the special keys and the input panel it makes from its template. It stays open
    // after Enter, as the pages that take several entries on one keyboard need.
    internal static FullKeyboardManager BuildOnScreenKeyboard(GameObject parent, GameObject templates, Font font)
    {
        GameObject board = Panel(parent, "Keyboard", 1200, 500);
        Panel(board, "KeyboardFlat", 1200, 500);
        GameObject special = Panel(board, "SpecialKeys", 1200, 80);
        AccountSpecialKey(special, "CapsLock", keyboard.SpecialKeyType.CapsLock, 5);
        AccountSpecialKey(special, "Symbol", keyboard.SpecialKeyType.Symbol, 9);
        AccountSpecialKey(special, "Delete", keyboard.SpecialKeyType.Delete, 3);
        AccountSpecialKey(special, "Space", keyboard.SpecialKeyType.Space, 3);
        AccountSpecialKey(special, "Enter", keyboard.SpecialKeyType.Enter, 4);
        AccountSpecialKey(special, "Return", keyboard.SpecialKeyType.Return, 3);
        string[] names = { "KeyboardLower", "KeyboardUpper", "KeyboardSymbol" };
        string[] keys = { "1234567890qwertyuiopasdfghjklzxcvbnm", "1234567890QWERTYUIOPASDFGHJKLZXCVBNM", "1234567890@#$%&*-+=_.,:;!?" };
        GameObject[] layouts = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            layouts[i] = Panel(board, names[i], 1200, 400);
            foreach (char c in keys[i])
            {
                Panel(layouts[i], c.ToString(), 80, 80).AddComponent<key>().textures = BlankTextures(3);
            }
            layouts[i].AddComponent<KeysManager>();
            layouts[i].SetActive(i == 0);
        }

        Transform input = templates.transform.Find("OnScreenKeyboardInput");
        if (input == null)
        {
            GameObject panel = Panel(templates, "OnScreenKeyboardInput", 800, 80);
            AccountText(Panel(panel, "TextPanel/Text", 600, 60).AddComponent<SolvodexUIText>().GetTextLayer, font);
            Panel(panel, "OverlapTips", 600, 100).AddComponent<PopupTips>();
            panel.transform.Find("OverlapTips").gameObject.SetActive(false);
            AccountSpecialKey(panel, "Complete", keyboard.SpecialKeyType.Enter, 4);
            panel.AddComponent<KeyboardInputManager>();
            input = panel.transform;
        }

        FullKeyboardManager manager = board.AddComponent<FullKeyboardManager>();
        manager.Keyboards = layouts;
        manager.InputManagerPrefab = input.gameObject;
        manager.AutoClose = false;
        return manager;
    }

    private static void AccountSpecialKey(GameObject parent, string name, keyboard.SpecialKeyType type, int textures)
    {
        FunctionKey functionKey = Panel(parent, name, 120, 80).AddComponent<FunctionKey>();
        functionKey.KeyType = type;
        functionKey.textures = BlankTextures(textures);
    }

    // A text layer the code measures: it needs the font and a size.
    private static void AccountText(SolvodexUISlate.TextLayer layer, Font font)
    {
        layer.Font = font;
        layer.FontSize = 32;
    }

    private static SolvodexUISlate.TextLayer AccountTextLayer(Component component, string field)
    {
        return (SolvodexUISlate.TextLayer)component.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(component);
    }

    static partial void RunAccountCommand(string command, string argument, ref bool handled)
    {
        if (command != "type")
        {
            return;
        }
        handled = true;
        foreach (char c in argument)
        {
            GameObject target = ShownKeyboardKey(c.ToString());
            if (target == null)
            {
                Console.Out.WriteLine("no key shown for: " + c);
                return;
            }
            EventSystem.HostClick(target);
            RunFrames(1);
        }
    }

    // The key of that name in a layout shown on screen.
    private static GameObject ShownKeyboardKey(string name)
    {
        foreach (KeysManager layout in GameObject.Find("/UI").GetComponentsInChildren<KeysManager>())
        {
            Transform found = layout.transform.Find(name);
            if (found != null && found.gameObject.activeInHierarchy)
            {
                return found.gameObject;
            }
        }
        return null;
    }
}
