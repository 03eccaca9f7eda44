/*
 * Property bag for a user record, with nullable fields and a created_at default taken from the
 * local clock.
 */
using System;

namespace SignalAdmin.Models;
public class USER
{
  public int id { get; set; }
  public string? branch_id { get; set; }
  public string? user_id { get; set; }
  public string? username { get; set; }
  public string? email { get; set; }
  public string? telepon { get; set; }
  public string? role { get; set; }
  /// <summary>
  /// Holds whatever string is assigned; this class does no hashing or checking.
  /// </summary>
  public string? password { get; set; }
  public int? status { get; set; }
        /// <summary>
        /// DateTime.Now is evaluated for each new instance, so any object built without setting
        /// created_at carries the local time of its construction.
        /// </summary>
        public DateTime? created_at { get; set; } = DateTime.Now;
        public DateTime? updated_at { get; set; }
  public DateTime? last_updated_at { get; set; }
  public string? created_by { get; set; }
  public string? status_text { get; set; }
  /// <summary>
  /// A separate string, never computed from created_at inside this class.
  /// </summary>
  public string? created_at_formatted { get; set; }
}
