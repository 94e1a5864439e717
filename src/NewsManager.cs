/*
 * Holds news articles with a read flag each. Refresh first loads the saved list from
 * LocalSaveManager, then merges in items from PelnerixApi.CmsItemGet, keeping read flags by id and
 * saving after each change. Until Refresh has run, _news is null and only Unread guards against
 * that.
 */
using Com.Pelnerix.Haapi.Swagger.Model;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class NewsManager {
    public static readonly NewsManager Instance = new NewsManager();

    private List<NewsArticle> _news;

    public List<NewsArticle> News() {
        return _news;
    }

    public NewsArticle Get(long articleId) {
        // Find yields null when no id matches, and SetRead dereferences the result, so it needs an
        // existing id.
        return _news.Find(a => a.Cms.Id.GetValueOrDefault() == articleId);
    }

    public int Unread() {
        return _news == null ? 0 : _news.Count(article => !article.Read);
    }

    public void SetRead(long articleId) {
        Get(articleId).Read = true;
        LocalSaveManager.SaveNews(_news);
    }

    public void Refresh() {
        Debug.Log("Refresh news");
        if (_news == null) {
            _news = LocalSaveManager.LoadNews();
        }

        PelnerixApi.Instance.CmsItemGet()
            .OnSuccess(result => {
                // Read flags are keyed by the previous article ids; duplicate ids would make
                // ToDictionary throw.
                var readArticles = _news.ToDictionary(a => a.Cms.Id, a => a.Read);
                var newArticles = result.Data.Select(cms => new NewsArticle {
                    Cms = cms,
                    Read = readArticles.ContainsKey(cms.Id.GetValueOrDefault()) && readArticles[cms.Id.GetValueOrDefault()]
                });

                // Contents are replaced in place; articles not seen before start unread.
                Clear();
                _news.AddRange(newArticles);

                LocalSaveManager.SaveNews(_news);
            })

            .OnError(e => {
                Debug.LogWarning("Unable to load Pelnerix news : " + e.ErrorCode);
            })
            .Call();
    }

    public void Clear() {
        _news.Clear();
    }
}
