/*
 * Plain entity classes that Entity Framework maps to tables: news items with their category,
 * author and comments, users with roles, a profile, news and comments, and categories. Virtual
 * navigation properties let the context load related rows lazily. Constructors start each
 * collection empty so items can be added before anything is loaded from the database.
 */
using System;
using System.Collections.Generic;

namespace NewsPress.Domain.Entity
{
    #region News

    public class News
    {
        public News()
        {
            // Starting empty means adding a comment to a news item that was just created does not
            // hit a null collection.
            Comments = new HashSet<Comment>();
        }

        public int NewsId { get; set; }
        public DateTime NewsDate { get; set; }
        public virtual Category Category { get; set; }
        public string Title { get; set; }
        public string NewsText { get; set; }
        public Boolean Visible { get; set; }

        #region Comment

        public virtual ICollection<Comment> Comments { get; set; }

        #endregion

        #region Author

        public virtual User Author { get; set; }

        #endregion
    }

    #endregion

    #region UserRole

    public class UserRole
    {
        public UserRole()
        {
            // This collection and User.UserRoles form one many-to-many link, which is stored by
            // convention in a separate join table.
            Users = new HashSet<User>();
        }

        public int UserRoleId { get; set; }

        public String RoleName { get; set; }

        #region User

        public virtual ICollection<User> Users { get; set; }

        #endregion
    }

    #endregion

    #region User
    public class User
    {
        public User()
        {
            News = new HashSet<News>();
            Commnents = new HashSet<Comment>();
            UserRoles = new HashSet<UserRole>();
            // A new user gets the current local time as its registration date, and rows read from
            // the database replace it with the stored value.
            RegDate = DateTime.Now;
        }
        public int UserId { get; set; }

        public String Username { get; set; }

        public String Password { get; set; }

        public Boolean Status { get; set; }
        public DateTime RegDate { get; set; }

        #region News

        public virtual ICollection<News> News { get; set; }

        #endregion

        #region UserProfile

        #region Comment

        public virtual ICollection<Comment> Commnents { get; set; }

        #endregion

        public virtual UserProfile UserProfile { get; set; }

        #endregion

        #region UserRole

        public virtual ICollection<UserRole> UserRoles { get; set; }

        #endregion
    }

    #endregion

    #region Comment

    public class Comment
    {
        public int CommentId { get; set; }

        public DateTime CommentDate { get; set; }

        public String CommentText { get; set; }

        public String AnonimAuthor { get; set; }

        #region Author

        /// <summary>
        /// Author and AnonimAuthor are separate properties, and the model does not require either
        /// one to be set.
        /// </summary>
        public virtual User Author { get; set; }

        #endregion

        #region News

        public virtual News News { get; set; }

        #endregion

    }

    #endregion

    #region Category

    public class Category
    {
        public Category()
        {
            News = new HashSet<News>();
        }

        public int CategoryId { get; set; }
        public String RuCategory { get; set; }
        public String EnCategory { get; set; }

        public virtual ICollection<News> News { get; set; }
    }

    #endregion

    #region UserProfile

    public class UserProfile
    {
        public int UserProfileId { get; set; }
        public String FirstName { get; set; }
        public String LastName { get; set; }
        public DateTime? BirhtDate { get; set; }
        /// <summary>
        /// LastVisit is not nullable, so every profile needs a value before saving, as the seed
        /// sets one, while BirhtDate may stay empty.
        /// </summary>
        public DateTime LastVisit { get; set; }
    }

    #endregion
}
