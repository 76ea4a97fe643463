/*
 * Defines five exception types. Each derives from System.ApplicationException and only passes its
 * message to the base constructor, so callers can tell failures apart only by the type they catch.
 * None has an access modifier, so all five are internal to their assembly.
 */
using System;

namespace BplusDotNet
{
  class BplusTreeException : System.ApplicationException
  {
    public BplusTreeException(string message)
      : base(message)
    { }
  } // end BplusTreeException

  class BplusTreeKeyMissing : System.ApplicationException
  {
    public BplusTreeKeyMissing(string message)
      : base(message)
    { }
  } // end BplusTreeKeyMissing

  class BplusTreeBadKeyValue : System.ApplicationException
  {
    public BplusTreeBadKeyValue(string message)
      : base(message)
    { }
  } // end BplusTreeBadKeyValue

  class BufferFileException : System.ApplicationException
  {
    public BufferFileException(string message)
      : base(message)
    { }
  } // end BufferFileException

  class LinkedFileException : System.ApplicationException
  {
    public LinkedFileException(string message)
      : base(message)
    { }
  } // end LinkedFileException

} // end namespace BplusDotNet
