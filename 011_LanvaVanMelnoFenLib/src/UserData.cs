/*
 * Record of a user's password hash and names, linked to a User. It is built with the parameterless
 * base constructor, so its creation id, user and time stay at their defaults until they are set
 * through the base members.
 */
using System;

namespace LanvaVan.MelnoFen.Lib
{
    public class UserData : UserCreatedObject
    {
        public UserData(User user, String passHash, String foreName, String surName)
        {
            User = user;
            PassHash = passHash;
            ForeName = foreName;
            SurName = surName;
        }

        public String ForeName { get; private set; }

        public String PassHash { get; private set; }

        public String SurName { get; private set; }

        public User User { get; private set; }
    }
}
