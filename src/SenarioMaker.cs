/*
 * Copies the inspector fields one to one into a new Scenario in Start: name, description and
 * image, entrance_star, the win, loss and draw rewards with their premium counterparts, and
 * minimum_trophy.
 */
using Server;
using UnityEngine;

public class SenarioMaker : MonoBehaviour
{
    public string name;
   public string description;
    public string image;
    public int entrance_star;
    public int winner_reward;
    public int losser_reward;
    public int draw_reward;
    public int premium_winner_reward;
    public int premium_losser_reward;
    public int premium_draw_reward;
    public int minimum_trophy;
    void Start()
    {
        var senario = new Scenario();
        senario.name = name;
        senario.description = description;
        senario.image = image;
        senario.entrance_star = entrance_star;
        senario.winner_reward = winner_reward;
        senario.losser_reward = losser_reward;
        senario.draw_reward = draw_reward;
        senario.premium_winner_reward = premium_winner_reward;
        senario.premium_losser_reward = premium_losser_reward;
        senario.premium_draw_reward = premium_draw_reward;
        senario.minimum_trophy = minimum_trophy;
        
    }
}
