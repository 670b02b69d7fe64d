/*
 * Builds a Google Sheets or Google Drive export URL from a file id and a download type, fetches it
 * with Unity's WWW, and reports either the downloaded text or the error through a single callback.
 * The download is synchronous, so the callback runs on the calling thread before Get returns.
 */
using System;
using System.Diagnostics;
using BestHTTP;
using UnityEngine;

public class GoogleDriveDownloader
{
    public delegate void GoogleDriveDownloaderCallback(HTTPRequestStates state, string data);

    private static void DownloadFile(string url, GoogleDriveDownloaderCallback onCompleted)
    {
        Stopwatch stopwatch = Stopwatch.StartNew();
        WWW w = new WWW(url);
        // Polls in a tight loop on the calling thread, so Get blocks until the request finishes or
        // 10 seconds pass, at which point the request is disposed.
        while (w.isDone == false)
        {
            if (stopwatch.Elapsed.TotalSeconds > 10)
            {
                w.Dispose();
                break;
            }
        }

        // Only a finished request with no error counts as success; every other outcome reports
        // Error with w.error as the data.
        if (w.isDone && w.error == null)
        {
            onCompleted(HTTPRequestStates.Finished, w.text);
        }
        else
        {
            onCompleted(HTTPRequestStates.Error, w.error);
        }
    }

    public static void Get(string googleId, GoogleDriveDownloadType downloadType,
        GoogleDriveDownloaderCallback onComplete)
    {
        string downloadUrl = String.Empty;
        switch (downloadType)
        {
            case GoogleDriveDownloadType.SpreadsheetAsTsv:
                // The id fills both the path and the query, and gid=0 selects the sheet with id 0,
                // exported as tab-separated text.
                downloadUrl = string.Format("https://docs.google.com/spreadsheets/d/{0}/export?format=tsv&id={0}&gid=0",
                    googleId);
                break;
            case GoogleDriveDownloadType.Text:
                downloadUrl = string.Format("https://drive.google.com/uc?export=download&id={0}", googleId);
                break;
            default:
                throw new ArgumentOutOfRangeException("downloadType", downloadType, null);
        }

        DownloadFile(downloadUrl, onComplete);
    }
}
