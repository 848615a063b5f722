SELECT c.statefips AS fips, c.state AS fipsLabel, count(*) AS numplaces
FROM place p
JOIN county c ON c.fips = p.countyfips
{% if sectorids %}WHERE p.sectorid = ANY(@sectorids){% endif %}
GROUP BY c.statefips, c.state
ORDER BY c.statefips
