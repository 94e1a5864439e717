using Com.Pelnerix.Haapi.Swagger.Model;

/// <summary>
/// A news article with the player's read flag.
/// </summary>
public class NewsArticle
{
    public CmsArticle Cms;
    public bool Read;
}
