using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The news and offers dialog (GameHandler.NewsPrefab, opened from the main HUD): a row per
/// article of NewsManager, its title and a mark while unread. A row shows its article, which
/// marks it read.
/// </summary>
public class UiNewsOffersController : MonoBehaviour
{
    public Transform ArticleList;
    /// <summary>
    /// A row: a Button, a "Title" text and an "Unread" mark.
    /// </summary>
    public GameObject ArticlePrefab;
    public GameObject ArticlePanel;
    public Text ArticleTitle;
    public Text ArticleText;
    public Button ArticleCloseButton;
    public Button CloseButton;

    private void Awake()
    {
        CloseButton.onClick.AddListener(() => Destroy(gameObject));
        ArticleCloseButton.onClick.AddListener(() => ArticlePanel.SetActive(false));
    }

    private void Start()
    {
        ArticlePanel.SetActive(false);
        List<NewsArticle> news = NewsManager.Instance.News();
        if (news == null)
        {
            return;
        }
        foreach (NewsArticle article in news)
        {
            NewsArticle shown = article;
            GameObject row = Instantiate(ArticlePrefab, ArticleList);
            row.transform.Find("Title").GetComponent<Text>().text = article.Cms.Title;
            GameObject unread = row.transform.Find("Unread").gameObject;
            unread.SetActive(!article.Read);
            row.GetComponent<Button>().onClick.AddListener(() => Show(shown, unread));
        }
    }

    private void Show(NewsArticle article, GameObject unread)
    {
        ArticleTitle.text = article.Cms.Title;
        ArticleText.text = article.Cms.Text;
        ArticlePanel.SetActive(true);
        NewsManager.Instance.SetRead(article.Cms.Id.GetValueOrDefault());
        unread.SetActive(false);
    }
}
