SELECT c.fips AS fips, c.name AS fipsLabel, count(*) AS numplaces
FROM place p
JOIN county c ON c.fips = p.countyfips
WHERE c.state = @state
{% if sectorids %}  AND p.sectorid = ANY(@sectorids){% endif %}
GROUP BY c.fips, c.name
ORDER BY c.fips
