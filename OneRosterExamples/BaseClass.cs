/*
 * Holds the one GET that the OneRoster examples send and the classes their JSON answers are read
 * into. DoCall only hands the url, token, client and key on to PostitCommon.Call.Execute. Each
 * Root class stands for a response body whose single property is named after the list it wraps,
 * such as orgs or users, and the lower-case property names follow the JSON keys.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using OneRosterExamples;

/// <summary>
/// The OneRoster v1.1 call and the models that the OneRoster examples read.
/// </summary>
public class BaseClass
{
    /// <summary>
    /// GET a OneRoster url with the bearer token and the subscription key.
    /// </summary>
    /// <returns>The body of the answer, or "" when the call fails.</returns>
    public static string DoCall(string url, string token, HttpClient httpClient, string key)
    {
        return new PostitCommon.Call(url).Execute(token, httpClient, key);
    }

    public class Org
    {
        public string sourcedId { get; set; }
        public string name { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// Adds nothing to Org; RootOrg holds Schools, so every entry of the orgs list is read as a
    /// School.
    /// </summary>
    public class School : Org
    {
    }

    public class RootOrg
    {
        public List<School> orgs { get; set; }
    }

    public class AcademicSession
    {
        public string sourcedId { get; set; }
        public string title { get; set; }
        public string type { get; set; }
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
        public string schoolYear { get; set; }
    }

    public class RootAcademicSession
    {
        public List<AcademicSession> academicSessions { get; set; }
    }

    public class User
    {
        public string sourcedId { get; set; }
        public string username { get; set; }
        public string givenName { get; set; }
        public string familyName { get; set; }
        public string role { get; set; }
        public string identifier { get; set; }
        public string email { get; set; }
    }

    public class RootUser
    {
        public List<User> users { get; set; }
    }

    public class Enrollment
    {
        public string sourcedId { get; set; }
        public string role { get; set; }
        /// <summary>
        /// Kept as a string, so a JSON value such as "false" stays text rather than a bool.
        /// </summary>
        public string primary { get; set; }
        public User user { get; set; }
        /// <summary>
        /// The @ lets the property carry the keyword class as its name; its type is the Classes
        /// example's response model.
        /// </summary>
        public Classes.Classes_Response @class { get; set; }
        public School school { get; set; }
    }

    public class RootEnrollment
    {
        public List<Enrollment> enrollments { get; set; }
    }
}
