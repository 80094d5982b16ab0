/*
 * Turns input keys into short display labels. ControllerKey values print as their enum name, or as
 * "Invalid Key" when the value matches no defined member. KeyCode values go through a switch that
 * maps them to symbols and short names, and any KeyCode without a case falls back to its enum
 * name. The colored variants wrap either result in blue rich-text color tags for text components
 * that parse rich text.
 */
using HardShellStudios.CompleteControl;
using System;
using UnityEngine;

/// <summary>
/// Translates any Unity Controller Strings, like the mouse buttons to nice and simple strings. This also handles the case, when undefined keycodes where entered with system.enum.isdefined
/// </summary>
public static class KeyCodeConverter
{
    /// <summary>
    /// Converts to a nice and simple KeyCode string and colors it in blue.
    /// </summary>
    /// <param name="key">Any kind of Enum2check keycode.</param>
    public static string TranslateColored(HardShellStudios.CompleteControl.ControllerKey key) 
    {
        // An undefined key produces "<color=blue>Invalid Key</color>".
        return "<color=blue>" + Translate(key) + "</color>";
    }
    /// <summary>
    /// Converts to a nice and simple KeyCode string.
    /// </summary>
    /// <param name="key">Any kind of Enum2check keycode.</param>
    public static string Translate(HardShellStudios.CompleteControl.ControllerKey key)
    {
        // Enum.IsDefined rejects integers cast to ControllerKey that match no member; ToString
        // would print those as plain digits.
        if (Enum.IsDefined(typeof(ControllerKey), key))
        {
            return key.ToString();
        }
        else
        {
            return "Invalid Key";
        }
    }
    /// <summary>
    /// Converts to a nice and simple KeyCode string and colors it in blue.
    /// </summary>
    /// <param name="key">KeyCode of Input System</param>
    /// <returns></returns>
    public static string TranslateColored(KeyCode key)
    {
        // KeyCode.None makes Translate return null, and string concatenation treats null as empty,
        // giving "<color=blue></color>".
        return "<color=blue>" + Translate(key) + "</color>";
    }
    /// <summary>
    /// Converts to a nice and simple KeyCode string.
    /// </summary>
    /// <param name="key">KeyCode of Input System</param>
    /// <returns></returns>
    public static string Translate(KeyCode key)
    {
        switch (key)
        {
            case KeyCode.None:
                // Returning null rather than a label lets callers tell an unbound key from a real
                // one.
                return null;
            // Return is labeled Enter, the name printed on keyboards.
            case KeyCode.Return:
                return "Enter";
            case KeyCode.Exclaim:
                return "!";
            case KeyCode.DoubleQuote:
                return "\"";
            case KeyCode.Hash:
                return "#";
            case KeyCode.Dollar:
                return "$";
            case KeyCode.Ampersand:
                return "&";
            case KeyCode.Quote:
                return "'";

            case KeyCode.LeftParen:

                return "(";

            case KeyCode.RightParen:

                return ")";

            case KeyCode.Asterisk:

                return "*";

            case KeyCode.Plus:

                return "+";

            case KeyCode.Comma:

                return ",";

            case KeyCode.Minus:

                return "-";

            case KeyCode.Period:

                return ".";

            case KeyCode.Slash:

                return "/";

            case KeyCode.Alpha0:

                return "0";

            case KeyCode.Alpha1:

                return "1";

            case KeyCode.Alpha2:

                return "2";

            case KeyCode.Alpha3:

                return "3";

            case KeyCode.Alpha4:

                return "4";

            case KeyCode.Alpha5:

                return "5";

            case KeyCode.Alpha6:

                return "6";

            case KeyCode.Alpha7:

                return "7";

            case KeyCode.Alpha8:

                return "8";

            case KeyCode.Alpha9:

                return "9";

            case KeyCode.Colon:

                return ":";

            case KeyCode.Semicolon:

                return ";";

            case KeyCode.Less:

                return "<";

            case KeyCode.Equals:

                return "=";

            case KeyCode.Greater:

                return ">";

            case KeyCode.Question:

                return "?";

            case KeyCode.At:

                return "@";

            case KeyCode.LeftBracket:

                return "[";

            case KeyCode.Backslash:

                return "\\";

            case KeyCode.RightBracket:

                return "]";

            case KeyCode.Caret:

                return "^";

            case KeyCode.Underscore:

                return "_";

            case KeyCode.BackQuote:

                return "`";

            // Keypad keys get a "Num " prefix to keep them apart from the top-row digits, which
            // map to bare "0" to "9".
            case KeyCode.Keypad0:

                return "Num 0";

            case KeyCode.Keypad1:

                return "Num 1";

            case KeyCode.Keypad2:

                return "Num 2";

            case KeyCode.Keypad3:

                return "Num 3";

            case KeyCode.Keypad4:

                return "Num 4";

            case KeyCode.Keypad5:

                return "Num 5";

            case KeyCode.Keypad6:

                return "Num 6";

            case KeyCode.Keypad7:

                return "Num 7";

            case KeyCode.Keypad8:

                return "Num 8";

            case KeyCode.Keypad9:

                return "Num 9";

            case KeyCode.KeypadPeriod:

                return "Num .";

            case KeyCode.KeypadDivide:

                return "Num /";

            case KeyCode.KeypadMultiply:

                return "Num *";

            case KeyCode.KeypadMinus:

                return "Num -";

            case KeyCode.KeypadPlus:

                return "Num +";

            case KeyCode.KeypadEnter:

                return "Num Enter";

            case KeyCode.KeypadEquals:

                return "Num =";

            case KeyCode.UpArrow:

                return "Up";

            case KeyCode.DownArrow:

                return "Down";

            case KeyCode.RightArrow:

                return "Right";

            case KeyCode.LeftArrow:

                return "Left";

            case KeyCode.PageUp:

                return "Page Up";

            case KeyCode.PageDown:

                return "Page Down";

            case KeyCode.CapsLock:

                return "Caps";


            // Right-hand modifiers carry a "Right" prefix, while the left-hand ones get the plain
            // name.
            case KeyCode.RightShift:

                return "Right Shift";

            case KeyCode.LeftShift:

                return "Shift";

            case KeyCode.RightControl:

                return "Right Control";

            case KeyCode.LeftControl:

                return "Control";

            case KeyCode.RightAlt:

                return "Right Alt";

            case KeyCode.LeftAlt:

                return "Alt";

            // Mouse0, Mouse1 and Mouse2 map to left, right and middle click.
            case KeyCode.Mouse0:

                return "Left Click";

            case KeyCode.Mouse1:

                return "Right Click";

            case KeyCode.Mouse2:

                return "Middle Click";

            case KeyCode.Percent:

                return "%";

            case KeyCode.LeftCurlyBracket:

                return "{";

            case KeyCode.Pipe:

                return "|";

            case KeyCode.RightCurlyBracket:

                return "}";

            case KeyCode.Tilde:

                return "~";

            // Numlock is shortened to "Num", which matches the keypad prefix.
            case KeyCode.Numlock:

                return "Num";

            case KeyCode.ScrollLock:

                return "Scroll";

            //Gamepad Cases

            case KeyCode.JoystickButton0:

                // Joystick buttons 0 to 7 get face, bumper, Back and Start labels, and 9 and 10
                // are the stick presses. Button 8 has no case and falls to the default, printing
                // "JoystickButton8".
                return "A";

            case KeyCode.JoystickButton1:

                return "B";

            case KeyCode.JoystickButton2:

                return "X";

            case KeyCode.JoystickButton3:

                return "Y";

            case KeyCode.JoystickButton4:

                return "LB";

            case KeyCode.JoystickButton5:

                return "RB";

            case KeyCode.JoystickButton6:

                return "Back";

            case KeyCode.JoystickButton7:

                return "Start";

            case KeyCode.JoystickButton9:

                return "LS Button";

            case KeyCode.JoystickButton10:

                return "RS Button";


            // Every unlisted key prints its enum name, such as "A", "F5" or "Space".
            default:

                return key.ToString();
        }
    }
}
