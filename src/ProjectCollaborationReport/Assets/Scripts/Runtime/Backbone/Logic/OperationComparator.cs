/*
 * Compares a condition's value against its expected value using a SIGN_COMPARE sign. The delegates
 * give the shapes of launch and check operations. SIGN_LOGIC values join the results of several
 * conditions; MiniGame.IsTrue folds them left to right.
 */
using System.Globalization;

public delegate bool LaunchOperation(MiniGame mg, string[] Parameters);

public delegate bool CheckOperation(MiniGame mg, string[] Parameters, string[] Values, SIGN_COMPARE Sign);

public enum SIGN_COMPARE {
    EQUAL,
    NOTEQUAL,
    LESS,
    LESSOREQUAL,
    GREATER,
    GREATEROREQUAL
}

public enum SIGN_LOGIC {
    AND,
    OR
}

public static class OperationComparator {

    /// <summary>
    /// value Sign conditionValue: equality is exact, ordering compares numbers when both parse, else the strings (ordinal)
    /// </summary>
    public static bool CompareFromCondition(string value, string conditionValue, SIGN_COMPARE Sign) {
        // Equality is tested first and exactly on the strings, so "1.0" and "1" are not EQUAL,
        // even though they order as equal numbers.
        if (Sign == SIGN_COMPARE.EQUAL) {
            return value == conditionValue;
        }
        if (Sign == SIGN_COMPARE.NOTEQUAL) {
            return value != conditionValue;
        }
        double a, b;
        // Both strings must parse with the invariant culture (dot as the decimal mark) to be
        // compared as numbers. For example, "9" LESS "10" is true as numbers, while as ordinal
        // strings "9" sorts after "10".
        if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out a) &&
            double.TryParse(conditionValue, NumberStyles.Float, CultureInfo.InvariantCulture, out b)) {
            return FromOrder(a.CompareTo(b), Sign);
        }
        // When either side is not a number, comparison falls back to character codes, which is
        // culture-independent and case-sensitive.
        return FromOrder(string.CompareOrdinal(value, conditionValue), Sign);
    }

    public static bool CompareFromCondition(int value, int conditionValue, SIGN_COMPARE Sign) {
        return FromOrder(value.CompareTo(conditionValue), Sign);
    }

    /// <summary>
    /// Turns a CompareTo-style result (negative, zero, positive) into the requested relation.
    /// </summary>
    private static bool FromOrder(int order, SIGN_COMPARE Sign) {
        switch (Sign) {
            case SIGN_COMPARE.EQUAL:
                return order == 0;
            case SIGN_COMPARE.NOTEQUAL:
                return order != 0;
            case SIGN_COMPARE.LESS:
                return order < 0;
            case SIGN_COMPARE.LESSOREQUAL:
                return order <= 0;
            case SIGN_COMPARE.GREATER:
                return order > 0;
            case SIGN_COMPARE.GREATEROREQUAL:
                return order >= 0;
        }
        // Reached only for a value outside the enum, which counts as false.
        return false;
    }
}
