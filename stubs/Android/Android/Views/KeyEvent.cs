// Stands in for Android.Views.KeyEvent, KeyEventActions and Keycode (Mono.Android): the key events
// a handheld's keyboard-wedge scanner delivers to the activity. The host builds them itself:
// new KeyEvent(KeyEventActions.Down, Keycode.A) or, with the character the key types,
// new KeyEvent(KeyEventActions.Down, Keycode.A, 'A'); KeyEvent.ForChar builds one for a character.
namespace Android.Views;

public enum KeyEventActions
{
    Down = 0,
    Up = 1,
}

/// <summary>Android's KEYCODE_* values for the keys a scanner types.</summary>
public enum Keycode
{
    Unknown = 0,
    Num0 = 7, Num1 = 8, Num2 = 9, Num3 = 10, Num4 = 11, Num5 = 12, Num6 = 13, Num7 = 14, Num8 = 15, Num9 = 16,
    Star = 17,
    Pound = 18,
    A = 29, B = 30, C = 31, D = 32, E = 33, F = 34, G = 35, H = 36, I = 37, J = 38, K = 39, L = 40, M = 41,
    N = 42, O = 43, P = 44, Q = 45, R = 46, S = 47, T = 48, U = 49, V = 50, W = 51, X = 52, Y = 53, Z = 54,
    Comma = 55,
    Period = 56,
    ShiftLeft = 59,
    Tab = 61,
    Space = 62,
    Enter = 66,
    Minus = 69,
    Equals = 70,
    Slash = 76,
    Plus = 81,
}

public class KeyEvent
{
    /// <summary>A key event whose character is the one the key types without Shift (letters lower case).</summary>
    public KeyEvent(KeyEventActions action, Keycode code)
        : this(action, code, DefaultChar(code))
    {
    }

    /// <summary>A key event that types <paramref name="unicodeChar"/> (0 for a key with no character).</summary>
    public KeyEvent(KeyEventActions action, Keycode code, int unicodeChar)
    {
        Action = action;
        KeyCode = code;
        UnicodeChar = unicodeChar;
    }

    public KeyEventActions Action { get; }

    public Keycode KeyCode { get; }

    public int UnicodeChar { get; }

    /// <summary>The key event that types <paramref name="c"/>: '\n' or '\r' is Enter, a letter or digit its own key, anything else Keycode.Unknown carrying the character.</summary>
    public static KeyEvent ForChar(KeyEventActions action, char c)
    {
        if (c == '\n' || c == '\r')
            return new KeyEvent(action, Keycode.Enter, '\n');
        return new KeyEvent(action, CodeFor(c), c);
    }

    static Keycode CodeFor(char c)
    {
        if (c >= '0' && c <= '9') return Keycode.Num0 + (c - '0');
        char u = char.ToUpperInvariant(c);
        if (u >= 'A' && u <= 'Z') return Keycode.A + (u - 'A');
        return c switch
        {
            '*' => Keycode.Star,
            '#' => Keycode.Pound,
            ',' => Keycode.Comma,
            '.' => Keycode.Period,
            '\t' => Keycode.Tab,
            ' ' => Keycode.Space,
            '-' => Keycode.Minus,
            '=' => Keycode.Equals,
            '/' => Keycode.Slash,
            '+' => Keycode.Plus,
            _ => Keycode.Unknown,
        };
    }

    static int DefaultChar(Keycode code)
    {
        if (code >= Keycode.Num0 && code <= Keycode.Num9) return '0' + (code - Keycode.Num0);
        if (code >= Keycode.A && code <= Keycode.Z) return 'a' + (code - Keycode.A);
        return code switch
        {
            Keycode.Star => '*',
            Keycode.Pound => '#',
            Keycode.Comma => ',',
            Keycode.Period => '.',
            Keycode.Tab => '\t',
            Keycode.Space => ' ',
            Keycode.Enter => '\n',
            Keycode.Minus => '-',
            Keycode.Equals => '=',
            Keycode.Slash => '/',
            Keycode.Plus => '+',
            _ => 0,
        };
    }

    public override string ToString() => $"KeyEvent {Action} {KeyCode} '{(UnicodeChar == 0 ? "" : ((char)UnicodeChar).ToString())}'";
}
