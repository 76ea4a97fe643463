/*
 * Keeps at most one ValidationError per property of T, keyed as "TypeName.Property". GetKeyFor
 * normalises names: a bare name gets T's name prefixed, and a dotted name must start with T's
 * name. Every Add overload ends in the three-argument Add, which also requires the given name to
 * equal the error's Property. Unless told otherwise, a later error replaces an earlier one with
 * the same key.
 */
using System;
using System.Collections.Generic;

namespace SyreTor.Validation
{
	public class ValidationErrorCollection<T> 
	{
		public static ValidationErrorCollection<T> EmptyCollection()
		{
			return new ValidationErrorCollection<T>();
		}

      readonly Dictionary<string, ValidationError> m_ErrorCollection = new Dictionary<string, ValidationError>();

	  public void Add(string propertyName, ValidationError validationError, bool overwriteExisting)
	  {
         // Compared before normalising, so "Name" and "Customer.Name" count as different here even
         // though both map to the same key.
         if(propertyName != validationError.Property)
         {
            throw new ArgumentException("The property name must match the property name of the ValidationError!");
         }

		 string key = GetKeyFor(propertyName);

         if(m_ErrorCollection.ContainsKey(key))
         {
            if(overwriteExisting)
            {
               m_ErrorCollection.Remove(key);  
            }
            else
            {
               return; //Key already exists and we don't want to overwrite it
            }  
         }
         m_ErrorCollection[key] = validationError; 
      }

       private static string GetKeyFor(string propertyName)
       {
           var key = propertyName;
           // IndexOf > 0 treats a leading dot as a bare name: for T Customer, ".Name" becomes
           // "Customer..Name".
           if(key.IndexOf(".") > 0)
           {
              // Only the text before the first dot is checked, so "Customer.Address.City" is kept
              // whole for T Customer.
              string ownerType = key.Substring(0, key.IndexOf("."));
              if(ownerType !=typeof(T).Name)
              {
                 throw new ArgumentException(string.Format("Only ValidationErrors on type '{0}' can be added to this ValidationErrorCollection!", typeof(T).Name));  
              }
           }
           else
           {
              key = typeof(T).Name + "." + key;
           }
           return key;
       }

       public void Add(string propertyName, ValidationError validationError)
       {
           Add(propertyName, validationError, true);
       }

       public void Add(ValidationError validationError)
       {
           Add(validationError, true);
       }

       public void Add(ValidationError validationError, bool overwriteExisting)
       {
           Add(validationError.Property, validationError, overwriteExisting);
       }
	  
	  public void Add(ValidationErrorCollection<T> collection, bool overwriteExistingValues)
	  {
         // GetEnumerator is an ordinary method returning IEnumerable, so the loop runs over its
         // result.
         foreach (ValidationError validationError in collection.GetEnumerator())
         {
            Add(validationError, overwriteExistingValues);  
         }
      }

      public bool ContainsValidationError(string propertyName)
      {
	  	return m_ErrorCollection.ContainsKey(GetKeyFor(propertyName));
      }

      public bool ContainsKey(string propertyName)
      {
         return ContainsValidationError(propertyName);
      }

      public ValidationError this[string propertyName]
      {
         get
         {
            string key = GetKeyFor(propertyName);
            return m_ErrorCollection[key];
         }
         set
         {
            // Setting through the indexer always overwrites, and, like Add, requires
            // value.Property to equal propertyName.
            Add(propertyName,value);
         }
      }

      public int Count
      {
         get { return m_ErrorCollection.Keys.Count; }
      }

      public bool IsEmpty
      {
         get { return Count == 0; }
      }

      /// <summary>
      /// Yields errors lazily from the live dictionary; the class implements no enumerable
      /// interface, so callers must loop over this method's result.
      /// </summary>
      public IEnumerable<ValidationError> GetEnumerator()
      {
         foreach (ValidationError validationError in m_ErrorCollection.Values)
         {
            yield return validationError;  
         }
      }
   }
}
