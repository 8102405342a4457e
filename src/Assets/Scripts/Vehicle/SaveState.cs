/*
 * Records one answer per question key as an Answer|Select string, next to a correctness flag and a
 * number that callers set.
 */
using System.Collections.Generic;
using UnityEngine;
public class SaveState
{
    public enum Answer { Right, Worng }
    public enum Select { Yes, No }

    private bool isCorrect;
    private int realNum;
    private Dictionary<string, string> data = new Dictionary<string, string>();

    public SaveState(bool isC = false)
    {
        isCorrect = isC;
    }
    public bool Correct
    {
        set { isCorrect = value; }
        get { return isCorrect; }
    }
    public int RealNum
    {
        set { realNum = value; }
        get { return realNum; }
    }
    public string getState(string num)
    {
        // An unknown key gives null rather than an exception.
        if (data.ContainsKey(num))
        {
            return data[num];
        }
        else
        {
            return null;
        }
    }
    public void setState(string num,Answer a,Select s)
    {
        // For example, setState("5", Answer.Right, Select.No) stores "Right|No"; Dictionary.Add
        // throws if the key is already there.
        data.Add(num, "" + a + "|" + s);
    }
    public void clear()
    {
        data.Clear();
        data = null;
    }

}
