/*
 * An empty interface in the Uniject namespace; it declares no members.
 */
using System;
using System.Collections.Generic;

namespace Uniject
{
    public interface IHTTPRequest
    {
    }
}
