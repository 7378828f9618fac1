// Stand-in for the Google Analytics plug-in: prints what it is told.
using System;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    static void Print(string text) => Console.WriteLine("Analytics: " + text);

    public void LogScreen(string title) => Print("Bildschirm " + title);

    public void LogEvent(string category, string action, string label, long value) => Print($"Ereignis {category}/{action}/{label} {value}");

    public void LogSocial(string network, string action, string target) => Print($"Sozial {network}/{action}/{target}");

    /// <summary>
    /// Tax and shipping are not printed here; the plug-in sends them with the transaction hit.
    /// </summary>
    public void LogTransaction(string id, string affiliation, double revenue, double tax, double shipping, string currency) => Print($"Transaktion {id}/{affiliation} {revenue} {currency}");

    public void LogItem(string transactionId, string name, string sku, string category, double price, long quantity) => Print($"Artikel {name} ({sku}, {category}) {price} x{quantity}");
}
