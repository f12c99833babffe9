/*
 * Holds the shared state of a downloader: a result code, file counts, a connection flag and a list
 * of per-item progress entries. Subclasses fill these while ExecuteDownload runs, and callers read
 * them through DownloadedProgress and FindProgress.
 */
using System;
using System.Collections.Generic;

public abstract class AbstractDownloader
{
	public enum ResultCode
	{
		Success = 0,		// 正常終了.
		ErrorDownload,		// ダウンロードエラー.
		ErrorFreeSize,		// 空き容量不足.
		ErrorFileHash,		// ファイルハッシュ不正.
		ErrorWriteFile,		// ファイル書き込みエラー.
		ErrorTimeout,		// タイムアウト.
		ErrorPingFailed,	// 接続エラー.
		ErrorUnknown,		// 予期しない例外.
	}

	public int DownloadFileCount { get; protected set; }
	public int DownloadedFileCount { get; protected set; }
	public ResultCode Result { get; protected set; }

	public bool IsConnecting { get; protected set; }
	public List<Progress> ProgressList { get; protected set; }
	/// <summary>
	/// Unweighted mean of every entry's Current; e.g. entries at 1.0 and 0.5 give 0.75, and an
	/// empty list gives 0 instead of dividing by zero.
	/// </summary>
	public float DownloadedProgress
	{
		get
		{
			if (ProgressList.Count <= 0) return 0;
			
			float sum = 0;
			foreach (Progress p in ProgressList)
			{
				sum += p.Current;
			}
			sum /= ProgressList.Count;
			
			return sum;
		}
	}

	/// <summary>
	/// Download開始.
	/// </summary>
	protected abstract void ExecuteDownload(Action<ResultCode> didLoad);

	/// <summary>
	/// 全てのDownloadを強制停止.
	/// </summary>
	public abstract void StopAll();

	/// <summary>
	/// Linear search that returns the first entry whose Tag matches, or null when none does.
	/// </summary>
	public Progress FindProgress(string tag)
	{
		foreach (Progress p in ProgressList)
		{
			if (p.Tag == tag) return p;
		}
		return null;
	}

	public class Progress
	{
		public string	Tag;
		public float	Current;

		public Progress()
		{
			Tag	= "";
			Current = 0f;
		}
	}

	public AbstractDownloader()
	{
		ProgressList = new List<Progress>();
	}
}
