/*
 * Static registry of game-wide services. SwapService uses reflection to replace every public
 * static property whose declared type equals T exactly. A subclass instance must therefore be
 * passed with the registered type as T, and a type with no matching property changes nothing.
 */
using System;
using System.Reflection;
using I2.Loc;

public abstract class Service
{
    public static Ads Ads { get; set; }
    public static Account Account { get; set; }
    public static com.adjust.sdk.Adjust Adjust { get; set; }
    public static Analytics Analytics { get; set; }
    public static AchievementTracker AchievementTracker { get; set; }
    public static com.adjust.sdk.purchase.AdjustPurchase AdjustPurchase { get; set; }
    public static HelpShiftInstall HelpShiftInstall { get; set; }
    public static Messaging Messaging { get; set; }
    public static Purchasing Purchasing { get; set; }
    public static Progress Progress { get; set; }
    public static RewardedAdManager RewardedAdManager { get; set; }

    public void SwapService<T>(T service)
    {
        BindingFlags bindings = BindingFlags.Static | BindingFlags.Public;
        PropertyInfo[] properties = typeof(Service).GetProperties(bindings);
        Type cmpType = typeof(T);

        foreach (PropertyInfo property in properties)
        {
            // The target is null because the properties are static.
            if (property.PropertyType == cmpType)
                property.SetValue(null, service);
        }
    }
}
