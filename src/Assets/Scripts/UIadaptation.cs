/*
 * Compares the screen's aspect ratio with a 640 by 960 reference by cross-multiplying. If the
 * screen is at least as wide as 2:3, x is 1 and y is the smaller ratio; otherwise y is 1 and x is
 * the smaller ratio. On 1080x1920, 960*1080 is less than 640*1920, so getXY gives (0.84375, 1).
 */
using UnityEngine;

public class UIadaptation {
    
    //状态栏
    public static int statuBarHeight = 0;

    //各部分实际尺寸
    public static int wSave = Screen.width;
    /// <summary>
    /// Both saved sizes are read once, when the class is first used, so later screen changes do not
    /// reach the HaveKeyboard methods.
    /// </summary>
    public static int hSave = Screen.height;
    
    //没有状态栏遮挡的区域
    public static Vector2 getXY()
    {
        float wc = 640f;
        float hc = 960f;
        
        float tempW = hc*Screen.width;
        float tempH = wc*Screen.height;
        
        float x;
        float y;
        
        if(tempW >= tempH)
        {
            x = 1f;
            y = tempH / tempW;
        }
        else
        {
            y = 1f;
            x = tempW / tempH;
        }
        
        return new Vector2(x,y);
    }
    
    /// <summary>
    /// Returns the component of getXY that is not 1, or 1 when the aspect is exactly 2:3.
    /// </summary>
    public static float getOnly()
    {
        float wc = 640f;
        float hc = 960f;
        
        float tempW = hc*Screen.width;
        float tempH = wc*Screen.height;
        
        float x;
        float y;
        
        if(tempW >= tempH)
        {
            x = 1f;
            y = tempH / tempW;
            return y;
        }
        else
        {
            y = 1f;
            x = tempW / tempH;
            return x;
        }
    }

    //有状态栏遮挡的区域
    public static Vector2 getXYHaveKeyboard()
    {
        float wc = 640f;
        float hc = 960f;
        
        float tempW = hc*wSave;
        // Subtracting statuBarHeight shortens the height, which can move the comparison into the
        // first branch.
        float tempH = wc*(hSave-statuBarHeight);
        
        float x;
        float y;
        
        if(tempW >= tempH)
        {
            x = 1f;
            y = tempH / tempW;
        }
        else
        {
            y = 1f;
            x = tempW / tempH;
        }
        
        return new Vector2(x,y);
    }

    public static float getOnlyHaveKeyboard()
    {
        float wc = 640f;
        float hc = 960f;
        
        float tempW = hc*wSave;
        float tempH = wc*(hSave-statuBarHeight);
        
        float x;
        float y;
        
        if(tempW >= tempH)
        {
            x = 1f;
            y = tempH / tempW;
            return y;
        }
        else
        {
            y = 1f;
            x = tempW / tempH;
            return x;
        }
    }

}
