/*
 * Carries a server address string to the next runtime state, stored exactly as given with no
 * parsing.
 */
using System;

namespace Cyrotor.Mercury.Runtime
{
    public class RuntimeStateGameServerParameter : RuntimeStateParameter
    {
        private readonly String address;

        public RuntimeStateGameServerParameter(String address)
        {
            this.address = address;
        }

        public String Address
        {
            get
            {
                return this.address;
            }
        }
    }
}
