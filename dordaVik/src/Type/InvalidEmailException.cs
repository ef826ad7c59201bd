/*
 * Exception that carries only a message, for invalid email data.
 */
using System;

namespace dordaVik.Type
{
  public class InvalidEmailException : Exception
  {
    public InvalidEmailException(string message) : base(message)
    {

    }
  }
}
