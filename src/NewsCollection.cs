/*
 * Serializable shapes for a list of news entries, each with a name, date, excerpt and link.
 */
using UnityEngine;

[System.Serializable]
public class NewsItem
{
    public string name;
    public string date;
    public string excerpt;
    public string url;
}

[System.Serializable]
public class NewsCollection
{
    public NewsItem[] news;
}
