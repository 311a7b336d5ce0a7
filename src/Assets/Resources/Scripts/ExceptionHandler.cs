/*
 * Shows the error panel with a short code built from the exception's top stack frame. The class
 * name and line number are joined as "Class.line" and Base64-encoded, so a value like "Timer.42"
 * becomes a reversible code.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Diagnostics;

public class ExceptionHandler : MonoBehaviour
{
    /// <summary>
    /// Looked up afresh on each access through the first ExceptionHandler in the scene.
    /// </summary>
    public static GameObject ErrorPanel
    {
        get
        {
            return FindObjectOfType<ExceptionHandler>().transform.Find("Error Panel").gameObject;
        }
    }

    public static void DisplayExceptionError(Exception e)
    {
        ErrorPanel.transform.Find("Content").Find("Planche haut").Find("Planche").Find("ErrorCode").GetComponent<Text>().text = GetErrorCodeFrom(e);
        ErrorPanel.SetActive(true);
    }

    private static string GetErrorCodeFrom(Exception e)
    {
        StackFrame frame = new StackTrace(e, true).GetFrame(0);
        string className = frame.GetMethod().ReflectedType.Name;
        // The line number is 0 when no debug symbols are available for the frame.
        int line = new StackTrace(e, true).GetFrame(0).GetFileLineNumber();

        byte[] bytes = Encoding.UTF8.GetBytes($"{className}.{line}");
        return Convert.ToBase64String(bytes);
    }
}
