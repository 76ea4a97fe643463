/*
 * Declares a string-keyed tree index contract and three variants of it; each variant inherits
 * every index operation and adds an indexer typed as object, string or byte array.
 */
namespace BplusDotNet 
{
  internal interface ITreeIndex
  {
    void Recover( bool CorrectErrors) ; 
    void RemoveKey(string key) ; 
    string FirstKey() ; 
    string NextKey(string AfterThisKey) ; 
    bool ContainsKey(string key) ; 
    object Get(string key , object defaultValue) ; 
    void Set(string key , object map) ; 
    void Commit() ; 
    void Abort() ; 
    void SetFootPrintLimit(int limit) ; 
    void Shutdown() ; 
    int Compare(string left , string right) ; 
  } 
  /// <summary>
  /// Adds an object-typed indexer on top of every ITreeIndex member.
  /// </summary>
  internal interface IObjectTree : ITreeIndex
  {
    object this[string key] {get;set;}
  } 
  internal interface IStringTree : ITreeIndex
  {
    string this[string key] {get;set;}
  } 
  internal interface IByteTree : ITreeIndex
  {
    byte[] this[string key] {get;set;}
  } 
} 
