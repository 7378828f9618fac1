/*
 * Plain data for one achievement: its identity, text, grouping, type, scope, title image, unlock
 * state and list of conditions. Nothing here computes progress; the conditions only store amounts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Client {
    public class YuuAchievement {
        public int Id {
            get; set;
        }

        public string Name {
            get; set;
        }
        public string Text {
            get; set;
        }

        public int Group {
            get; set;
        }

        public AchievementType Type {
            get; set;
        }

        public AchievementScope Scope {
            get; set;
        }

        public Sprite TitleImage {
            get; set;
        }

        public bool IsUnlocked {
            get; set;
        }

        public List<YuuAchievementCondition> Conditions {
            get; set;
        }

        /// <summary>
        /// One tracked GameEvent, holding its target amount, current progress and a display Format
        /// string.
        /// </summary>
        public class YuuAchievementCondition {
            public GameEvent Type {
                get; set;
            }

            public double Required {
                get; set;
            }

            public double Current {
                get; set;
            }

            public string Format {
                get; set;
            }
        }
    }
}
