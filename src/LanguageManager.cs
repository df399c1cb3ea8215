using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's texts in the current language, read once from Language.txt (one id=text a line).
/// </summary>
public class LanguageManager : MonoBehaviour
{
    public static LanguageManager Inst;

    static Dictionary<string, string> _texts;

    void Awake()
    {
        Inst = this;
    }

    public string GetTranslation(string id)
    {
        if (_texts == null)
        {
            _texts = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Language.txt"))
                .Select(line => line.Split('=', 2)).ToDictionary(pair => pair[0], pair => pair[1]);
        }
        return _texts[id];
    }
}
