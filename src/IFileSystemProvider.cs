/*
 * Contract to check, remove, save and load text files by full path.
 */
using UnityEngine;

public interface IFileSystemProvider
{
    bool IsFileExists(string fullPath);
    bool RemoveFile(string fullPath);

    bool SaveToFile(string fullPath, string content);
    string LoadFromFile(string fullPath);
}
