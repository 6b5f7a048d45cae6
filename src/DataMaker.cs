/*
 * Turns JSON integer arrays typed into the inspector into a Card. Each array entry becomes a
 * per-level Damage, Health or UpgradePrice entry, and these are joined with the name, price,
 * maxNumber and order fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Server;
using UnityEngine;

public class DataMaker : MonoBehaviour
{
    public string health;
    public string damage;
    public string upgradeprice;
    public int price;
    public string armyName;
    public int maxNumber;
    public int order;
    private void Start()
    {
       
        // Each string must hold a JSON array of integers, such as "[100,120]".
        var hs = JsonConvert.DeserializeObject<List<int>>(health);
        var ds = JsonConvert.DeserializeObject<List<int>>(damage);
        var ups = JsonConvert.DeserializeObject<List<int>>(upgradeprice);
        
        List<Damage> damages = new List<Damage>();
        List<Health> healths = new List<Health>();
        List<UpgradePrice> upgradePrices = new List<UpgradePrice>();
        
        for (int i = 0; i < ds.Count; i++)
        {
            var d = new Damage();
            // Levels count from 1: with damage "[100,120]" the entries are level 1 with amount 100
            // and level 2 with amount 120.
            d.degree = i + 1;
            d.amount = ds[i];
            damages.Add(d);

        }

        for (int i = 0; i < hs.Count; i++)
        {
            var h = new Health();
            h.degree = i+1;
            h.amount = hs[i];
            healths.Add(h);
        }
        
        for (int i = 0; i < ups.Count; i++)
        {
            var up = new UpgradePrice();
            up.degree = i + 1;
            up.price = ups[i];
            upgradePrices.Add(up);
        }

        var card = new Card();
        card.name = armyName;
        card.damages = damages;
        card.healths = healths;
        card.upgrade_prices = upgradePrices;
        // The level cap is fixed at 21, whatever the array lengths are.
        card.max_degree = 21;
        card.limit_number = maxNumber;
        card.price = price;
        card.order = order;
    }
}
